/*
 * Runs a queue of timed callbacks for one timer. The fluent OneShot, Repeat, PreFrame and
 * DoDirectly calls append events, and each OnUpdate adds the elapsed scaled or unscaled time to a
 * running total, then tests only the head event against it. When the head fires, its delay is
 * subtracted from the total, so each event is timed from the firing before it; the event leaves
 * the queue once IsOver says so. Pausing freezes the total, and once the queue is empty OnUpdate
 * returns false after half a second, which Timer takes as the cue to drop the timer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace U3DTools.TimerSystem
{
    /// <summary>
    /// 计时器事件基类
    /// </summary>
    abstract class TimerEventBase
    {
        /// <summary>
        /// 计时器.
        /// </summary>
        protected float m_fTimer;

        /// <summary>
        /// 回调.
        /// </summary>
        protected System.Action<float> m_deleOnTimer;

        /// <summary>
        /// 是否已经结束.
        /// </summary>
        public abstract bool IsOver();

        /// <summary>
        /// Initializes a new instance of the <see cref="TimerEventBase"/> class.
        /// </summary>
        /// <param name="f">Time.</param>
        /// <param name="onTimer">On timer.</param>
        public TimerEventBase(float f, System.Action<float> onTimer)
        {
            m_fTimer = f;
            m_deleOnTimer = onTimer;
        }

        /// <summary>
        /// 比较计时器.
        /// </summary>
        /// <returns><c>true</c>, if timer was checked, <c>false</c> otherwise.</returns>
        /// <param name="t">Time.</param>
        public virtual bool CheckTimer(float t)
        {
            // Fires once the accumulated time reaches the delay. With delay 1.0 and run time 1.02
            // it fires and returns true, and SingleTimer then subtracts 1.0, carrying 0.02
            // forward.
            if (t >= m_fTimer)
            {
                DoEvent();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 获取计时器.
        /// </summary>
        /// <returns>The timer.</returns>
        public float GetTimer()
        {
            return m_fTimer;
        }

        /// <summary>
        /// 执行回调
        /// </summary>
        protected virtual void DoEvent()
        {
            // Base events pass 0 to the callback, not a time value.
            if (m_deleOnTimer != null)
                m_deleOnTimer(0);
        }
    }

    /// <summary>
    /// 单次回调模式
    /// </summary>
    class OneShotTimerEvent : TimerEventBase
    {
        public OneShotTimerEvent(float f, System.Action<float> onTimer) : base(f, onTimer)
        {
        }

        public override bool IsOver()
        {
            // Removed straight after its single firing.
            return true;
        }
    }

    /// <summary>
    /// 多次回调模式
    /// </summary>
    class MultipleTimerEvent : TimerEventBase
    {
        /// <summary>
        /// Firings left; uint.MaxValue means endless repetition.
        /// </summary>
        private uint m_dwCount;

        public MultipleTimerEvent(float f, uint count, System.Action<float> onTimer) : base(f, onTimer)
        {
            m_dwCount = count;
        }

        protected override void DoEvent()
        {
            base.DoEvent();

            // The endless marker is never decremented. A count of 3 goes 3, 2, 1, 0 over three
            // firings, and IsOver then lets the event leave the queue.
            if (m_dwCount != uint.MaxValue)
                --m_dwCount;
        }

        public override bool IsOver()
        {
            return m_dwCount == 0;
        }
    }

    /// <summary>
    /// 在当前帧之前用户添加到列表中的Timer.
    /// </summary>
    class PreFrameTimerEvent : TimerEventBase
    {
        /// <summary>
        /// The run time given to the latest CheckTimer, kept so DoEvent can pass it to the
        /// callback.
        /// </summary>
        private float m_fNowTimer;

        public PreFrameTimerEvent(float f, System.Action<float> onTimer) : base(f, onTimer)
        {
        }

        /// <summary>
        /// Calls the callback on every update with the current run time, for example 0.016, then
        /// 0.033, and reports completion only when that time reaches the delay. The final call
        /// therefore also sees a time at or past the delay.
        /// </summary>
        public override bool CheckTimer(float t)
        {
            m_fNowTimer = t;

            DoEvent();

            return m_fTimer <= m_fNowTimer;
        }

        public override bool IsOver()
        {
            return true;
        }

        protected override void DoEvent()
        {
            if (m_deleOnTimer != null)
                m_deleOnTimer(m_fNowTimer);
        }
    }

    /// <summary>
    /// 无时间限制，只要处于timer容器中就会调用
    /// </summary>
    class DirectlyTimerEvent : TimerEventBase
    {
        public DirectlyTimerEvent(float f, System.Action<float> onTimer) : base(f, onTimer)
        {
        }

        /// <summary>
        /// Fires on its first check with 0 as the argument. Its delay is 0, so nothing is taken
        /// from the run time.
        /// </summary>
        public override bool CheckTimer(float t)
        {
            DoEvent();
            return true;
        }

        public override bool IsOver()
        {
            return true;
        }
    }

    /// <summary>
    /// 单个计时器实例.
    /// </summary>
    public class SingleTimer
    {
        /// <summary>
        /// 防止游戏出现异常
        /// </summary>
        private const float SelfDestructTime = 0.5f;

        /// <summary>
        /// 时间是否受unity time.scale影响
        /// </summary>
        private bool m_bIgnoreTimeScale;

        /// <summary>
        /// 定时器开始时间，预更新时会重置(UnityEngine.Time.time或UnityEngine.Time.unscaledTime)
        /// </summary>
        private float m_fTimerStart;

        /// <summary>
        /// 定时器累计运行时间(单次触发为当前runtimer-设定时间，重复触发时也是如此)
        /// </summary>
        private float m_fRunTimer;

        /// <summary>
        /// 暂停状态.
        /// </summary>
        private bool m_bPause = false;

        /// <summary>
        /// 计时器事件.
        /// </summary>
        private List<TimerEventBase> m_lstTimerEvents = new List<TimerEventBase>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTimer"/> class.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="ignoreTimeScale">If set to <c>true</c> ignore time scale.</param>
        internal SingleTimer(System.UInt32 id, bool ignoreTimeScale)
        {
            ID = id;

            m_bIgnoreTimeScale = ignoreTimeScale;
            m_fRunTimer = 0.0f;
            // Starts measuring from the clock at creation, so the first update counts only time
            // since then.
            ResetTimerStart();
        }

        /// <summary>
        /// 获取计时器ID.
        /// </summary>
        public uint ID{ get; private set;}

        /// <summary>
        /// 重置计时器开始计时时间.
        /// </summary>
        private void ResetTimerStart()
        {
            if (m_bIgnoreTimeScale)
                m_fTimerStart = UnityEngine.Time.unscaledTime;
            else
                m_fTimerStart = UnityEngine.Time.time;
        }

        /// <summary>
        /// 计算Timer运行时间.
        /// </summary>
        private void CaculateRunTimer()
        {
            if (m_bIgnoreTimeScale)
            {
                // Adds the interval since the last sample and moves the start forward, so no
                // interval is counted twice. Start 10.0 and now 10.3 adds 0.3 and sets the start
                // to 10.3.
                m_fRunTimer += Time.unscaledTime - m_fTimerStart;
                m_fTimerStart = Time.unscaledTime;
            }
            else
            {
                m_fRunTimer += Time.time - m_fTimerStart;
                m_fTimerStart = Time.time;
            }       
        }

        /// <summary>
        /// 每帧调用.
        /// </summary>
        internal bool OnUpdate()
        {
            // A paused timer returns true so Timer keeps it, while no time accumulates.
            if (m_bPause)
                return true;

            CaculateRunTimer();
            TimeEventChecker();

            // With the queue empty, the timer lives until its leftover run time reaches 0.5 s. A
            // timer created with nothing queued is dropped about half a second later, so events
            // must be added before then.
            if (m_lstTimerEvents.Count > 0)
                return true;
            else
                return m_fRunTimer < SingleTimer.SelfDestructTime;
        }

        /// <summary>
        /// 计时器事件检查.
        /// </summary>
        private void TimeEventChecker()
        {
            // Only the head event is tested, so at most one event fires per update. Later events
            // wait even if their delays are already covered.
            if (m_lstTimerEvents.Count > 0 && m_lstTimerEvents[0].CheckTimer(m_fRunTimer))
            {
                // The leftover carries into the next event. A 2 s OneShot firing at 2.1 leaves 0.1
                // toward the next delay.
                m_fRunTimer -= m_lstTimerEvents[0].GetTimer();
                // A Repeat event stays at the head until its count runs out, and an endless one
                // keeps everything queued behind it waiting.
                if (m_lstTimerEvents[0].IsOver())
                    m_lstTimerEvents.RemoveAt(0);
            }
        }

        /// <summary>
        /// 暂停当前计时器.
        /// </summary>
        public void Pause()
        {
            m_bPause = true;
            // Banks the time elapsed up to the pause, so it is not lost.
            CaculateRunTimer();
        }

        /// <summary>
        /// 恢复计时.
        /// </summary>
        public void Resume()
        {
            m_bPause = false;
            // Moving the start to now keeps the paused span out of the run time.
            ResetTimerStart();
        }

        /// <summary>
        /// The callback runs on the next unpaused update once this event reaches the head.
        /// </summary>
        public SingleTimer DoDirectly(System.Action<float> onTimer)
        {
            DirectlyTimerEvent d = new DirectlyTimerEvent(0, onTimer);
            m_lstTimerEvents.Add(d);

            return this;
        }

        /// <summary>
        /// 单次定时器.
        /// </summary>
        /// <param name="time">Time.</param>
        /// <param name="onTimer">On timer.</param>
        public SingleTimer OneShot(float time, System.Action<float> onTimer)
        {
            OneShotTimerEvent c = new OneShotTimerEvent(time, onTimer);
            m_lstTimerEvents.Add(c);

            return this;
        }

        /// <summary>
        /// 单次延时(无回调).
        /// </summary>
        /// <param name="time">Time.</param>
        public SingleTimer OneShot(float time)
        {
            return OneShot(time, null);
        }

        public SingleTimer PreFrame(float time, System.Action<float> onTimer)
        {
            PreFrameTimerEvent pf = new PreFrameTimerEvent(time, onTimer);
            m_lstTimerEvents.Add(pf);

            return this;
        }

        /// <summary>
        /// 重复定时器.
        /// </summary>
        /// <returns>The repeat.</returns>
        /// <param name="time">Time.</param>
        /// <param name="count">Count.</param>
        /// <param name="onTimer">On timer.</param>
        public SingleTimer Repeat(float time, uint count, System.Action<float> onTimer)
        {
            MultipleTimerEvent c = new MultipleTimerEvent(time, count, onTimer);
            m_lstTimerEvents.Add(c);

            return this;
        }

        /// <summary>
        /// 重复定时器(无限次数).
        /// </summary>
        /// <param name="time">Time.</param>
        /// <param name="onTimer">On timer.</param>
        public uint Repeat(float time, System.Action<float> onTimer)
        {           
            // Returns the timer's ID rather than the timer, so this overload cannot be chained.
            return Repeat(time, uint.MaxValue, onTimer).ID;
        }
    }
}
