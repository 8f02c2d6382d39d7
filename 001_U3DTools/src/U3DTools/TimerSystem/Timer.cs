using System.Collections.Generic;

namespace U3DTools.TimerSystem
{
    /// <summary>
    /// 计时器
    /// </summary>
	public class Timer
    {
        /// <summary>
        /// 获取或创建计时器实例对象.
        /// </summary>
        public static Timer instance
        {
            // The first access creates the instance, and its constructor hooks per-frame updates
            // through SupportBehaviour.
            get {
                if (m_instance == null)
                    m_instance = new Timer ();
                
                return m_instance;
            }
        }

        /// <summary>
        /// 计时器的可用ID.
        /// </summary>
        private uint m_dwTimerCount = 0;

        /// <summary>
        /// 计时器列表.
        /// </summary>
        private List<SingleTimer> m_lstTimers = new List<SingleTimer>();

        /// <summary>
        /// 构造计时器.
        /// </summary>
        public Timer()
        {
            //启动更新
            U3DTools.Utility.SupportBehaviour.instance.m_deleOnUpdate += OnUpdate;
        }

        /// <summary>
        /// 新建计时器.
        /// </summary>
        /// <returns>The timer.</returns>
        /// <param name="ignoreTimeScale">If set to <c>true</c> ignore time scale.</param>
        public SingleTimer CreateTimer(bool ignoreTimeScale = false)
        {
            // IDs are post-incremented from 0 (first timer 0, next 1). ClearTimer resets the
            // counter, so an ID kept from before a clear can match a newer timer.
            SingleTimer t = new SingleTimer(m_dwTimerCount++, ignoreTimeScale);
            m_lstTimers.Add(t);
            return t;
        }

        /// <summary>
        /// 获取对应ID的计时器.
        /// </summary>
        /// <returns>The timer.</returns>
        /// <param name="id">Identifier.</param>
        public SingleTimer GetTimer(uint id)
        {
            int index = GetTimerIndex (id);
            return index == -1 ? null : m_lstTimers [index];
        }

        /// <summary>
        /// 移除指定的计时器.
        /// </summary>
        /// <returns>The timer.</returns>
        /// <param name="id">Identifier.</param>
        public bool RemoveTimer(uint id)
        {
            int index = GetTimerIndex (id);
            if (index == -1)
                return false;
            else
            {
                m_lstTimers.RemoveAt (index);
                return true;
            }
        }

        /// <summary>
        /// 获取计时器的index.
        /// </summary>
        /// <returns>The timer index.</returns>
        /// <param name="id">Identifier.</param>
        private int GetTimerIndex(uint id)
        {
            // Linear search that returns the first match. -1 means not found, which the public
            // methods turn into null or false.
            for (int i = 0; i < m_lstTimers.Count; ++i)
            {
                if (m_lstTimers [i].ID == id)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// 暂停指定计时器.
        /// </summary>
        /// <returns><c>true</c>, if timer was paused, <c>false</c> otherwise.</returns>
        /// <param name="id">Identifier.</param>
        public bool PauseTimer(uint id)
        {
            int index = GetTimerIndex (id);
            if (index == -1)
                return false;
            else
            {
                m_lstTimers [index].Pause ();
                return true;
            }           
        }

        /// <summary>
        /// 恢复指定计时器.
        /// </summary>
        /// <returns><c>true</c>, if timer was resumed, <c>false</c> otherwise.</returns>
        /// <param name="id">Identifier.</param>
        public bool ResumeTimer(uint id)
        {
            int index = GetTimerIndex (id);
            if (index == -1)
                return false;
            else
            {
                m_lstTimers [index].Resume ();
                return true;
            }
        }

        /// <summary>
        /// 清除所有计时器.
        /// </summary>
        public void ClearTimer()
        {
            // Resetting the counter makes IDs restart at 0 after a clear.
            m_lstTimers.Clear ();
            m_dwTimerCount = 0;
        }

        /// <summary>
        /// 更新计时器列表.
        /// </summary>
        private void OnUpdate()
        {
            // Iterates backwards so RemoveAt(i) only shifts entries already visited. A forward
            // loop would skip the element after each removal. A timer whose OnUpdate returns false
            // is dropped.
            for (int i = m_lstTimers.Count - 1; i >= 0; --i)
            {
                if (!m_lstTimers [i].OnUpdate ())
                    m_lstTimers.RemoveAt (i);
            }
        }

        //单例实例
        private static Timer m_instance = null;
	}
}
