/*
 * Tracks a 16-day sign-in cycle: the current cycle day, the date of the last sign-in, and whether
 * that day's reward was taken. Missed days do not reset the cycle; the day only moves on after a
 * claimed one.
 */
using System;
using System.Collections.Generic;
using U3DTools.Assets;
using U3DTools.Utility;

namespace ARunGame
{
    public class Signin : IByteAble, IConvertAble
    {
        private const int RESET_COUNT = 16;
        byte m_byDay;
        DateTime m_dtLastSignDay;
        bool m_bLastSigned;
        #region 数据初始化
        public void InitData()
        {
            // Set to yesterday so a new player can sign in at once.
            m_dtLastSignDay = System.DateTime.Today.AddDays(-1);
            m_byDay = 1;
            m_bLastSigned = false;
        }

        #endregion

        public byte GetSigninCount()
        { return m_byDay; }

        public bool CheckCanSignin()
        {
            if ((DateTime.Today - m_dtLastSignDay).TotalDays < 1)
                //时间未达到
                return false;
            return true;
        }

        public bool SigninToday()
        {
            if (!CheckCanSignin())
                return false;
            //游戏未重启跨天签到时天数也要前进
            if (m_bLastSigned && (++m_byDay) > RESET_COUNT)
                m_byDay = 1;
            m_dtLastSignDay = DateTime.Today;
            m_bLastSigned = true;
            // The reward for the current cycle day comes from the Lua function SignInReward; after
            // day 16 is claimed, the next sign-in claims day 1.
            GameDrop drop = (GameDrop)LuaManagerHelper.instance.CallLuaFunc.Invoke("SignInReward", m_byDay);
            PlayerManager.instance.ProcessSceneDrop(drop);
            PlayerManager.instance.SaveFile();
            return true;
        }

        public byte[] GetBytes()
        {
            List<byte> abData = new List<byte>();
            abData.Add(m_byDay);
            abData.AddRange(m_dtLastSignDay.Ticks.GetBytes());
            abData.AddRange(m_bLastSigned.GetBytes());
            return abData.ToArray();
        }

        public void Init(List<byte> list)
        {
            m_byDay = list.GetByte();
            m_dtLastSignDay = new DateTime(list.GetInt64());
            m_bLastSigned = list.GetBoolean();
            // On load after a day change, a claimed day is advanced here and the flag cleared, so
            // SigninToday does not advance it a second time.
            if (CheckCanSignin() && m_bLastSigned)
            {
                m_bLastSigned = false;
                if ((++m_byDay) > RESET_COUNT)
                    m_byDay = 1;
                PlayerManager.instance.SaveFile();
            }
        }
    }
}
