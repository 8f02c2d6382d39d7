/*
 * Keeps one lazily created shared instance with five settable callback slots, through which C#
 * code calls functions that it holds only as plain objects: finding a named member of a table, and
 * running show, animate, animate-update and AI-update functions. The instance only stores the
 * delegates, so each slot must be assigned before anything invokes it.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 动画物件相关回调定义
    /// </summary>
    public class AnimateAbleHelper
    {
        public delegate bool CallShowFunc(object func, float arg1, uint arg2, object arg3, int arg4,bool arg5);
        public delegate object GetSubLuaFuncByName(object table, string name);
        public delegate bool CallAnimateFunc(object table, object func, Transform trans);
        public delegate bool CallAnimateUpdateFunc(object table, object func, Transform trans, int param);
        public delegate void CallAIUpdateFunc(object table, object func, object control);
        static AnimateAbleHelper m_instance = null;
        public static AnimateAbleHelper instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new AnimateAbleHelper();
                return m_instance;
            }
        }

        public AnimateAbleHelper()
        {
        }
        public CallShowFunc CallShowFuncDelegate
        {
            get;
            set;
        }
        /// <summary>
        /// Takes a table and a member name and returns that member as an object;
        /// GridBlockBase.ShowAnimateTable uses it to fetch OnStart and OnUpdate.
        /// </summary>
        public GetSubLuaFuncByName GetSubLuaFuncDelegate
        {
            get;
            set;
        }
        public CallAnimateFunc CallAnimateDelegate
        {
            get;
            set;
        }
        public CallAnimateUpdateFunc CallAnimateUpdateDelegate
        {
            get;
            set;
        }
        public CallAIUpdateFunc CallAIUpdateDelegate
        {
            get;
            set;
        }
    }
}
