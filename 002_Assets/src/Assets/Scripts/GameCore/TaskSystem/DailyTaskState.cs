/*
 * State of one daily task. On top of the shared task base, it keeps the task's condition type,
 * matches incoming events against that type and a parameter, and turns reported values into
 * progress. Static fields come from the daily task table by ID, and the reward drop is built by a
 * Lua function.
 */
using System;
using U3DTools.Utility;

namespace ARunGame
{
    public class DailyTaskState : ActiveTaskStateBase
    {
        private eDailyTaskCondition m_eDailyTaskCondition;
        public DailyTaskState() { }
        public DailyTaskState(uint id)
            : base(id)
        { }

        #region 每日任务数据初始化
        /// <summary>
        /// ID must already be set, either by the constructor or from loaded bytes.
        /// </summary>
        public override void InitTaskData()
        {
            SingleDailyTaskData data = StaticDataManager.instance.dailyTasksData.GetValue(ID);
            Name = data.Name;
            Description = data.Description;
            RequireNum = data.RequireNum;
            RequireParam = data.ConditionParam;
            m_eDailyTaskCondition = data.DailyTaskCondition;
            RewardID = data.RewardID;
        }

        protected override GameDrop GetTaskReward()
        {
            // The Lua function DailyTaskReward builds the drop from RewardID, and its result is
            // cast to GameDrop.
            return (GameDrop)LuaManagerHelper.instance.CallLuaFunc.Invoke("DailyTaskReward", RewardID);
        }
        #endregion

        #region 每日任务进度推进
        /// <summary>
        /// 检查条件是否可变化
        /// </summary>
        /// <param name="condition">每日任务条件</param>
        /// <returns>true:需要变化 false:不需要变化</returns>
        public bool CanChange(eDailyTaskCondition condition, uint _param)
        {
            if (condition != m_eDailyTaskCondition)
                return false;
            switch (m_eDailyTaskCondition)
            {
                // A RequireParam of 0 accepts any scene; otherwise the reported parameter must
                // equal it.
                case eDailyTaskCondition.eDailyTaskCondition_Scene_PassTime:
                    {
                        if (RequireParam != 0)
                        {
                            if (_param != RequireParam)
                                return false;
                        }
                        break;
                    }
                // Boss kills always need an exact parameter match; other conditions ignore the
                // parameter.
                case eDailyTaskCondition.eDailyTaskCondition_Boss_Kill:
                    {
                        if (_param != RequireParam)
                            return false;
                        break;
                    }
            }
            return true;
        }

        public override bool ChangeProgress(uint progress)
        {
            // Nothing changes when the base class declines the update.
            if (!base.ChangeProgress(progress))
                return false;
            switch (m_eDailyTaskCondition)
            {
                //无尽跑时间
                case eDailyTaskCondition.eDailyTaskCondition_Infinity_RunTime:
                    //场景通关
                case eDailyTaskCondition.eDailyTaskCondition_Scene_PassTime:
                    //野BOSS击杀
                case eDailyTaskCondition.eDailyTaskCondition_Boss_Kill:
                    {
                        Progress += progress;
                        break;
                    }
                //无伤跑距离
                case eDailyTaskCondition.eDailyTaskCondition_Infinity_RunDistance_NoInjury:
                    // 无尽跑金币
                case eDailyTaskCondition.eDailyTaskCondition_Infinity_GoldCollect:
                    {
                        // With RequireParam 0 the values add up; otherwise only the best single
                        // report counts, e.g. reports of 300 then 200 leave Progress at 300, not
                        // 500.
                        if (RequireParam == 0)
                            Progress += progress;
                        else if (progress > Progress)
                            Progress = progress;
                        break;
                    }
            }
            // Conditions outside the switch leave Progress unchanged but still reach this check.
            if (Progress >= RequireNum)
            {
                TaskState = eTaskState.eTaskState_Complete;
            }
            return true;
        }

        public override bool GetReward()
        {
            if (!base.GetReward())
                return false;
            // Marks the task claimed and saves, so DailyTask.CheckDailyRefresh will not report it
            // as failed.
            TaskState = eTaskState.eTaskState_Obtain;
            PlayerManager.instance.SaveFile();
            return true;
        }
        #endregion
    }
}
