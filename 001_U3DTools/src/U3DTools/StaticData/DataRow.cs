using System;
using UnityEngine;
using System.Collections.Generic;

namespace U3DTools.StaticData
{
    /// <summary>
    /// 静态数据单行.
    /// </summary>
    public class DataRow : List<String>
    {
        /// <summary>
        /// 当前阅读到的数据位置.
        /// </summary>
        private int m_iPullIndex = 0;

        /// <summary>
        /// 新建单行
        /// </summary>
        /// <param name="data"></param>
        public DataRow(string data) : base(data.Split('\t'))
        {
        
        }

        /// <summary>
        /// 依次读取数据.
        /// </summary>
        /// <returns></returns>
        private string Pull()
        {     
            Debug.Assert(m_iPullIndex < Count, "index out of range");
            return this[m_iPullIndex++];
        }

        public void Pull(ref byte t)
        {
            var s = Pull();
            t = Convert.ToByte(s);
        }

        public void Pull(ref float t)
        {
            var s = Pull();
            t = Convert.ToSingle(s);
        }

        public void Pull(ref UInt16 t)
        {
            var s = Pull();
            t = Convert.ToUInt16(s);
        }

        public void Pull(ref bool t)
        {
            int boolean = 0;
            Pull(ref boolean);
            t = Convert.ToBoolean(boolean);
        }

        public void Pull(ref UInt32 t)
        {
            var s = Pull();
            t = Convert.ToUInt32(s);
        }

        public void Pull(ref int t)
        {
            var s = Pull();
            t = Convert.ToInt32(s);
        }

        public void Pull(ref string t)
        {
            t = Pull();
        }

        public void Pull<T>(ref T t) where T : struct
        {
            if (!typeof(T).IsEnum) throw new Exception("T is not enum!");
            var s = Pull();
            t = (T)Enum.Parse(typeof(T), s);
        }
    }
}
