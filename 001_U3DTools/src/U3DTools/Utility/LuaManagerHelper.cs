/*
 * Holds one settable delegate, behind a lazily created instance, through which C# calls a named
 * Lua function with arguments.
 */
using UnityEngine;

namespace U3DTools.Utility
{
    public class LuaManagerHelper
	{
        public delegate object    DelegateCallLuaFunc(string func, params object[] args);

        public static LuaManagerHelper instance
        {
            get 
            {
                if(m_instance == null)m_instance = new LuaManagerHelper ();
                return m_instance;
            }
        }

        private LuaManagerHelper()
        {
        }

        public DelegateCallLuaFunc CallLuaFunc
        {
            get 
            {
                // Read before any setter has run, this returns null after the assert, and invoking
                // the result throws.
                Debug.Assert(m_deleCallLuaFunc != null,"m_deleCallLuaFunc is null");
                return m_deleCallLuaFunc;
            }
            set
            {
                m_deleCallLuaFunc = value;
            }
        }


        private static LuaManagerHelper m_instance = null;
        private DelegateCallLuaFunc m_deleCallLuaFunc;
	}
}
