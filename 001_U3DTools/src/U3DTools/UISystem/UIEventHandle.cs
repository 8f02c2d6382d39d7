/*
 * Keeps one lazily created registry mapping numeric event ids to parameterless actions, holding
 * one action per id. AddEvent binds or replaces, CallEvent invokes by id, GetEvent returns the
 * bound action, and RemoveEvent unbinds it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace U3DTools.UISystem
{
    /// <summary>
    /// UI事件处理器.
    /// </summary>
    public class UIEventHandle
    {
        /// <summary>
        /// 获取或创建 事件处理器 实例对象.
        /// </summary>
        public static UIEventHandle instance
        {
            get {
                if (m_instance == null)
                {
                    m_instance = new UIEventHandle ();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// 事件处理绑定容器.
        /// </summary>
        private Dictionary<UInt32, System.Action> m_dicEvents = null;

        /// <summary>
        /// 构造UI事件处理器.
        /// </summary>
        private UIEventHandle()
        {
            m_dicEvents = new Dictionary<UInt32, System.Action> ();
        }

        /// <summary>
        /// 获取绑定在指定事件ID上的事件.
        /// </summary>
        /// <returns>事件处理函数.</returns>
        /// <param name="id">事件处理ID.</param>
        public System.Action  GetEvent(UInt32 id)
        {
            Debug.AssertFormat(m_dicEvents.ContainsKey(id),"No such key : {0}",id);
            // For a missing id the first assert does not stop execution, and this indexer then
            // throws KeyNotFoundException.
            Debug.Assert (m_dicEvents [id] != null, "Action is null");

            return m_dicEvents[id];
        }

        /// <summary>
        /// 调用指定事件ID上的绑定事件.
        /// </summary>
        /// <returns>是否调用成功.</returns>
        /// <param name="id">指定的事件ID.</param>
        public bool  CallEvent(UInt32 id)
        {
            // Returns false only for an unbound id. A null action stored by AddEvent throws a
            // NullReferenceException when invoked here.
            if(m_dicEvents.ContainsKey(id))
                m_dicEvents[id]();
            else
                return false;

            return true;
        }

        /// <summary>
        /// 向指定ID上添加事件.
        /// </summary>
        /// <returns>是否添加成功.</returns>
        /// <param name="id">项目.</param>
        /// <param name="ac">Ac.</param>
        public bool  AddEvent(UInt32 id, System.Action ac)
        {
            Debug.Assert(ac != null,"ac is null");
            
            // A second AddEvent for the same id replaces the first action rather than combining
            // the two.
            if(m_dicEvents.ContainsKey(id))
                m_dicEvents[id] = ac;
            else
                m_dicEvents.Add(id, ac);

            return true;
        }

        /// <summary>
        /// 移除某个事件处理器上的功能.
        /// </summary>
        /// <returns><c>true</c>, if event was removed, <c>false</c> otherwise.</returns>
        /// <param name="id">事件ID</param>
        public bool  RemoveEvent(UInt32 id)
        {
            // Returns false for an unknown id.
            if (m_dicEvents.ContainsKey (id))
                return m_dicEvents.Remove (id);

            return false;
        }

        private static UIEventHandle m_instance = null;
    }
}
