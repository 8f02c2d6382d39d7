using System;
using UnityEngine;
using UnityEngine.UI;

namespace U3DTools.UISystem
{
    /// <summary>
    /// UI部件.
    /// </summary>
    public class UIWidget
    {
        /// <summary>
        /// Plain stored values; the setters do no validation.
        /// </summary>
        private string m_szName;
        private UInt32 m_dwResourceID;
        private UITools m_uiTools;

        /// <summary>
        /// Internal fields assigned elsewhere in the assembly. UIDialog's Show and Hide assert
        /// m_objSelf is set.
        /// </summary>
        internal GameObject m_objSelf;
        internal RectTransform m_transSelf;

        /// <summary>
        /// 设置名称.
        /// </summary>
        /// <param name="s">名称.</param>
        public void SetName(string s)
        {
            m_szName = s;
        }

        /// <summary>
        /// 获取名称.
        /// </summary>
        /// <returns>当前名字.</returns>
        public string GetName()
        {
            return m_szName;
        }

        /// <summary>
        /// 设置资源ID.
        /// </summary>
        /// <param name="id">资源id.</param>
        public void SetResourceID(UInt32 id)
        {
            m_dwResourceID = id;
        }

        /// <summary>
        /// 获取资源ID.
        /// </summary>
        /// <returns>资源ID.</returns>
        public UInt32 GetResourceID()
        {
            return m_dwResourceID;
        }

        /// <summary>
        /// Sets the U3 d tools.
        /// </summary>
        /// <param name="ui">U3D组件接口.</param>
        public void SetUITools(UITools ui)
        {
            m_uiTools = ui;
        }

        /// <summary>
        /// Gets the U3 d tools.
        /// </summary>
        /// <returns>The U3 d tools.</returns>
        public UITools GetUITools()
        {
            return m_uiTools;
        }

        /// <summary>
        /// Lua临时接口
        /// </summary>
        protected IUILuaTableHelp m_luaTable = null;
        public void SetLuaTable(IUILuaTableHelp l)
        {
            m_luaTable = l;
        }
    }
}
