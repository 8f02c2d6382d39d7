/*
 * Base for objects that fire timed events. Subclasses register TimerEvents, call OnTimerUpdate
 * every frame, and call ResetTimer to run them again. Elapsed time grows by Time.deltaTime only
 * after the events are checked, so an event at time 0 fires on the first update.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ARunGame
{
    public abstract class TimerAbleObject
    {

        protected float m_fRunTimer
        {
            get;
            private set;
        }

        private List<TimerEvent> m_lstTimerEvents = new List<TimerEvent>();

        protected void ResetTimer()
        {
            m_fRunTimer = 0;
            for (int i = 0; i < m_lstTimerEvents.Count; i++)
                m_lstTimerEvents[i].Reset();
        }

        protected void AddTimerEvent(TimerEvent timerEvent)
        {
            m_lstTimerEvents.Add(timerEvent);
        }

        protected void OnTimerUpdate()
        {
            for (int i = 0; i < m_lstTimerEvents.Count; i++)
                m_lstTimerEvents[i].Checker(m_fRunTimer);
            m_fRunTimer += Time.deltaTime;
        }
    }
}
