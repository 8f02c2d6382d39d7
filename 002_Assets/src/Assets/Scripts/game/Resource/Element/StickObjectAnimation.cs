/*
 * Grows the object's Y scale from 0 to a set height along an AnimationCurve, as an
 * IObjectAnimation. SetAnimateParams supplies the height and must run before Play. Play resets the
 * scale and the elapsed time, Update advances them while playing, and Stop leaves the current
 * scale as it is.
 */
using UnityEngine;

namespace ARunGame
{
    class StickObjectAnimation : MonoBehaviour, IObjectAnimation
    {
        public AnimationCurve AnimateCurve;
        float m_fAnimateTime;
        Transform m_transSelf;
        float m_fScaleHeight;
        bool m_bIsPlay = false;
        float m_fAnimateStartTime = 0;
        void Awake()
        {
            m_transSelf = transform;
            // The duration is the time of the curve's last key, so the curve needs at least one
            // key.
            m_fAnimateTime = AnimateCurve.keys[AnimateCurve.length - 1].time;
        }

        void Update()
        {
            if (m_bIsPlay)
            {
                m_fAnimateStartTime += Time.deltaTime;
                float timer;
                // When the end is reached, timer snaps to 1, so the final scale equals the height
                // whatever the curve ends on. Example: height 3 and duration 0.5 give a Y scale of
                // Lerp(0, 3, curve(0.25)) at 0.25 s; from 0.5 s on it is 3 and playback stops.
                if (m_fAnimateStartTime >= m_fAnimateTime)
                {
                    m_bIsPlay = false;
                    timer = 1.0f;
                }
                else
                    timer = AnimateCurve.Evaluate(m_fAnimateStartTime);
                float length = Mathf.Lerp(0, m_fScaleHeight, timer);
                Vector3 localScale = new Vector3(1, length, 1);
                m_transSelf.localScale = localScale;
            }
        }
        public void Play()
        {
            m_transSelf.localScale = new Vector3(1, 0, 1);
            m_bIsPlay = true;
            m_fAnimateStartTime = 0;
        }
        public void Stop()
        {
            m_bIsPlay = false;
        }
        public void SetAnimateParams(params float[] args)
        {
            Debug.Assert(args.Length == 1, "error call");
            m_fScaleHeight = args[0];
        }
    }
}
