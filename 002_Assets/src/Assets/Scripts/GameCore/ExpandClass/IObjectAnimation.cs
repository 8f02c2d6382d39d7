/*
 * Contract to play, stop, and pass any float parameters to an animation.
 */
using UnityEngine;

namespace ARunGame
{
    public interface IObjectAnimation
    {
        void Play();
        void Stop();
        void SetAnimateParams(params float[] args);
    }
}
