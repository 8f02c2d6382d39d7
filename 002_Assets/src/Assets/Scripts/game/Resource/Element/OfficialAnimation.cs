/*
 * Wraps an assigned Unity Animation as an IObjectAnimation; Play and Stop forward to it, and
 * animation parameters are ignored.
 */
using UnityEngine;

namespace ARunGame
{
    public class OfficialAnimation : MonoBehaviour, IObjectAnimation
    {
        public Animation Animate;
        void Awake()
        {
        }

        public void Play()
        {
            Animate.Play();
        }

        public void Stop()
        {
            Animate.Stop();
        }

        public void SetAnimateParams(params float[] args)
        {

        }
    }
}
