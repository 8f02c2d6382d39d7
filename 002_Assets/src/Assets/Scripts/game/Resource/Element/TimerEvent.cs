/*
 * Runs an optional action once, when the checked time first reaches its threshold. Example: with a
 * threshold of 1.5, a check at 1.4 does nothing, 1.6 fires, and 2.0 does nothing until Reset is
 * called.
 */
using System;
using UnityEngine;

namespace ARunGame
{
    public class TimerEvent
    {
        public TimerEvent(float timer, Action onTimer)
        {
            m_fTimer = timer;
            m_deleOnTimer = onTimer;
        }
        public void Reset()
        {
            m_bIsCall = false;
        }
        private float m_fTimer;
        private Action m_deleOnTimer;
        private bool m_bIsCall = false;
        public void Checker(float timer)
        {
            if (!m_bIsCall && timer >= m_fTimer)
            {
                m_bIsCall = true;
                if (m_deleOnTimer != null)
                    m_deleOnTimer();
            }
        }
    }
}
