/*
 * Adds an id and a visibility lifecycle to a UI widget. Show and Hide toggle the instantiated
 * object's active state and then notify the attached Lua table, and each On* hook calls the Lua
 * function of the same name.
 */
using UnityEngine;
using System;

namespace U3DTools.UISystem
{
    public class UIDialog : UIWidget
    {
        private System.UInt16 m_wID;
        public void SetID(System.UInt16 id)
        {
            m_wID = id;
        }

        public System.UInt16 GetID()
        {
            return m_wID;
        }

        internal void Show()
        {
            Debug.Assert (m_objSelf != null, "m_objSelf == null");
            // activeInHierarchy is also false under an inactive parent. In that case
            // SetActive(true) still leaves the object hidden, yet OnVisible runs either way.
            if (!m_objSelf.activeInHierarchy)
                m_objSelf.SetActive (true);

            OnVisible ();
        }

        internal void Hide()
        {
            Debug.Assert (m_objSelf != null, "m_objSelf == null");
            if (m_objSelf.activeInHierarchy)
                m_objSelf.SetActive (false);

            OnInvisible ();
        }

        internal virtual void OnInit()
        {
            Debug.Assert (m_luaTable != null, "m_luaTable == null");
            // Needs SetLuaTable to have been called first; with no table this line throws once the
            // assert has run.
            m_luaTable.CallFunction ("OnInit");
        }

        internal virtual void OnDestroy()
        {
            Debug.Assert (m_luaTable != null, "m_luaTable == null");
            m_luaTable.CallFunction ("OnDestroy");
        }

        internal virtual void OnVisible()
        {
            Debug.Assert (m_luaTable != null, "m_luaTable == null");
            m_luaTable.CallFunction ("OnVisible");
        }

        internal virtual void OnInvisible()
        {
            Debug.Assert (m_luaTable != null, "m_luaTable == null");
            m_luaTable.CallFunction ("OnInvisible");
        }
    }
}
