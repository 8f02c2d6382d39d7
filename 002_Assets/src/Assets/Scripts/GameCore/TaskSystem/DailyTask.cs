/*
 * Keeps the current set of daily task states and the day the set was built, and saves both as
 * bytes. InitData builds one state per ID from the static daily task table and reports each one as
 * begun to the mission analytics helper. CheckDailyRefresh discards and rebuilds the set once the
 * day changes. OnDailyTask feeds game events to every matching task, and GetReward claims one;
 * both save the player file when something changes.
 */
using System;
using System.Collections.Generic;
using U3DTools.Assets;

namespace ARunGame
{
    public class DailyTask : IByteAble, IConvertAble
    {
        //创建时间
        private DateTime m_dtRefreshTime;
        //每日任务
        private List<DailyTaskState> m_lstDailyTaskState;

        public DailyTask()
        {
            m_lstDailyTaskState = new List<DailyTaskState>();
        }

        #region 数据初始化
        /// <summary>
        /// 初始化
        /// </summary>
        public void InitData()
        {
            // Today has no time part, so refresh checks work in whole days.
            m_dtRefreshTime = DateTime.Today;
            List<uint> ids = StaticDataManager.instance.dailyTasksData.GetDailyTaskIDs();
            for (int i = 0; i < ids.Count; i++)
            {
                DailyTaskState state = new DailyTaskState(ids[i]);
                state.InitTaskData();
                m_lstDailyTaskState.Add(state);
                U3DTools.Utility.TalkingDataHelper.instance.talkingDataMission.OnBegin(string.Format("Daily_{0}", state.ID));
            }
        }
        #endregion

        #region 刷新
        //检查每日任务刷新
        public bool CheckDailyRefresh()
        {
            // Both dates are midnights, so this is a day count: a set built yesterday gives 1 and
            // refreshes, while a clock set back gives a negative value and does not.
            if ((System.DateTime.Today - m_dtRefreshTime).TotalDays < 1)
                //时间未达到
                return false;
            else
            {
                //时间到了,刷新数据
                for (int i = 0; i < m_lstDailyTaskState.Count; i++)
                {
                    // Tasks whose reward was taken are not reported; every other task, finished or
                    // not, is reported as failed.
                    if (m_lstDailyTaskState[i].TaskState == eTaskState.eTaskState_Obtain)
                    { }
                    else
                        U3DTools.Utility.TalkingDataHelper.instance.talkingDataMission.OnFailed(string.Format("Daily_{0}", m_lstDailyTaskState[i].ID), "Day change");
                }
                // InitData appends, so the old list is cleared first.
                m_lstDailyTaskState.Clear();
                InitData();
                return true;
            }
        }
        #endregion

        #region 每日任务查询和领奖
        /// <summary>
        /// New array of IDs in list order; empty when there are no tasks.
        /// </summary>
        public uint[] GetDailyTaskIDs()
        {
            uint[] ids = new uint[m_lstDailyTaskState.Count];
            for (int i = 0; i < m_lstDailyTaskState.Count; i++)
                ids[i] = m_lstDailyTaskState[i].ID;
            return ids;
        }

        //获得每日任务索引
        int GetDailyTaskIndex(uint id)
        {
            // Linear scan returning the first match, or -1 when the ID is absent.
            for (int i = 0; i < m_lstDailyTaskState.Count; i++)
            {
                if (m_lstDailyTaskState[i].ID == id)
                    return i;
            }
            return -1;
        }

        //获取每日任务
        public DailyTaskState GetDailyTask(uint id)
        {
            int index = GetDailyTaskIndex(id);
            if (index == -1)
                return null;
            return m_lstDailyTaskState[index];
        }

        /// <summary>
        /// 获取每日任务奖励
        /// </summary>
        /// <param name="id">任务ID</param>
        /// <returns>true:获取成功  false:获取失败</returns>
        public bool GetReward(uint id)
        {
            // False for an unknown ID or when the task state refuses the claim.
            int index = GetDailyTaskIndex(id);
            if (index == -1)
                return false;
            if (m_lstDailyTaskState[index].GetReward())
            {
                U3DTools.Utility.TalkingDataHelper.instance.talkingDataMission.OnCompleted(string.Format("Daily_{0}", m_lstDailyTaskState[index].ID));
                PlayerManager.instance.SaveFile();
                return true;
            }
            else
                return false;
        }
        #endregion

        #region 任务进度
        /// <summary>
        /// 数据变化后推进相关每日任务
        /// </summary>
        /// <param name="condition">条件类型</param>
        public void OnDailyTask(eDailyTaskCondition condition, uint _param, uint progress)
        {
            // Set when any task's condition matches, even if its ChangeProgress then declines, so
            // one save covers every task this event touched.
            bool IsChanged = false;
            for (int i = 0; i < m_lstDailyTaskState.Count; i++)
            {
                if (m_lstDailyTaskState[i].CanChange(condition, _param))
                {
                    IsChanged = true;
                    m_lstDailyTaskState[i].ChangeProgress(progress);
                }
            }
            if (IsChanged)
                PlayerManager.instance.SaveFile();
        }
        #endregion

        #region 存储和载入
        /// <summary>
        /// 保存字节流
        /// </summary>
        /// <returns>字节流</returns>
        public byte[] GetBytes()
        {
            List<byte> abData = new List<byte>();
            // Layout: refresh ticks as Int64, task count as Int32, then each task's own bytes;
            // Init reads them back in this order.
            abData.AddRange(m_dtRefreshTime.Ticks.GetBytes());
            abData.AddRange(m_lstDailyTaskState.Count.GetBytes());
            for (int i = 0; i < m_lstDailyTaskState.Count; i++)
                abData.AddRange(m_lstDailyTaskState[i].GetBytes());
            return abData.ToArray();
        }

        /// <summary>
        /// 从字节流中载入
        /// </summary>
        /// <param name="list">字节流</param>
        public void Init(List<byte> list)
        {
            m_dtRefreshTime = new DateTime(list.GetInt64());
            int count = list.GetInt32();
            for (int i = 0; i < count; i++)
            {
                // Each state is read from the stream, then takes its name, requirement and reward
                // from the static table by ID.
                DailyTaskState state = new DailyTaskState();
                state.Init(list);
                state.InitTaskData();
                m_lstDailyTaskState.Add(state);
            }
        }
        #endregion
    }
}
