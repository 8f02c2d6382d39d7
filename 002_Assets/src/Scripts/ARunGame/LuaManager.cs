/*
 * Hosts a single NLua state. Init creates it, imports the ARunGame namespace and adds a require
 * loader that reads module text through LoadText and AssetsManager. It then runs Main and points
 * the delegates of LuaManagerHelper and AnimateAbleHelper at Lua calls, so those delegates work
 * only after Init.
 */
using System;
using NLua;
using UnityEngine;
using U3DTools.Assets;
using U3DTools.UISystem;
using U3DTools.Utility;

namespace ARunGame
{
    /// <summary>
    /// Lua宿主: 运行游戏的Lua脚本(Resources/Lua, 发布模式下为解压的Lua.zip), 并接上C#对Lua的调用.
    /// </summary>
    public class LuaManager
    {
        private const string m_szScriptPath = "Lua/{0}";
        private const string m_szMainScript = "Main";

        private static LuaManager m_instance = null;
        /// <summary>
        /// Created on first use; each call to Init replaces the Lua state it holds.
        /// </summary>
        public static LuaManager instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new LuaManager();
                return m_instance;
            }
        }

        private Lua m_lua = null;

        private LuaManager() { }

        /// <summary>
        /// 启动Lua: require从游戏的脚本中加载, 然后运行Main.
        /// </summary>
        public void Init()
        {
            m_lua = new Lua();
            m_lua.State.Encoding = System.Text.Encoding.UTF8;
            m_lua.LoadCLRPackage();
            // Slot 2 comes before Lua's own file searcher, so require takes modules from the
            // game's assets; the '@' chunk name makes errors name the module.
            m_lua.DoString("import('ARunGame', 'ARunGame')\n" +
                "table.insert(package.searchers, 2, function(name)\n" +
                "    return load(LuaManager.instance:LoadText(name), '@' .. name)\n" +
                "end)");
            m_lua.DoString("require '" + m_szMainScript + "'");

            LuaManagerHelper.instance.CallLuaFunc = CallFunction;
            AnimateAbleHelper.instance.GetSubLuaFuncDelegate = (table, name) => ((LuaTable)table)[name];
            AnimateAbleHelper.instance.CallShowFuncDelegate = (func, distance, speed, param, style, boss) =>
                Convert.ToBoolean(First(((LuaFunction)func).Call(distance, speed, param, style, boss)));
            AnimateAbleHelper.instance.CallAnimateDelegate = (table, func, trans) =>
                Convert.ToBoolean(First(((LuaFunction)func).Call(table, trans)) ?? true);
            AnimateAbleHelper.instance.CallAnimateUpdateDelegate = (table, func, trans, param) =>
                Convert.ToBoolean(First(((LuaFunction)func).Call(table, trans, param)));
            AnimateAbleHelper.instance.CallAIUpdateDelegate = (table, func, control) => ((LuaFunction)func).Call(table, control);
        }

        private static object First(object[] results)
        {
            return results != null && results.Length > 0 ? results[0] : null;
        }

        /// <summary>
        /// A missing global function is only asserted; it gives null rather than an exception.
        /// </summary>
        private object CallFunction(string func, params object[] args)
        {
            LuaFunction f = m_lua[func] as LuaFunction;
            Debug.AssertFormat(f != null, "No lua function : {0}", func);
            return f == null ? null : First(f.Call(args));
        }

        /// <summary>
        /// Lua: 脚本的文本.
        /// </summary>
        public string LoadText(string name)
        {
            return AssetsManager.instance.LoadFileText(string.Format(m_szScriptPath, name));
        }

        /// <summary>
        /// Lua: 对话框的Lua表.
        /// </summary>
        public IUILuaTableHelp UITable(LuaTable table)
        {
            return new LuaUITable(table);
        }

        /// <summary>
        /// Lua: 按行给出的数表转为UIManager的对话框矩阵.
        /// </summary>
        public int[,] ToMatrix(LuaTable rows)
        {
            // The matrix is square by row count and 1-based on the Lua side, and a missing entry
            // converts to 0. Example: {{0,1},{1,0}} gives matrix[0,1] = 1 and matrix[1,0] = 1.
            int n = rows.Keys.Count;
            int[,] matrix = new int[n, n];
            for (int i = 0; i < n; ++i)
            {
                LuaTable row = (LuaTable)rows[i + 1];
                for (int j = 0; j < n; ++j)
                    matrix[i, j] = Convert.ToInt32(row[j + 1]);
            }
            return matrix;
        }

        /// <summary>
        /// Calls a dialog's Lua function by name, passing the table as the first argument as a Lua
        /// method call does; an absent function is skipped.
        /// </summary>
        private class LuaUITable : IUILuaTableHelp
        {
            private LuaTable m_table;

            public LuaUITable(LuaTable table)
            {
                m_table = table;
            }

            public void CallFunction(string func)
            {
                LuaFunction f = m_table[func] as LuaFunction;
                if (f != null)
                    f.Call(m_table);
            }
        }
    }
}
