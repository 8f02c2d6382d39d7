/*
 * Holds one tab-separated static-data record as a list of field strings and hands the fields out
 * in column order. Each typed Pull overload takes the next field and converts it, so callers must
 * pull in the same order as the columns.
 */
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
            // The cursor only moves forward and is never reset, so each field is read once per
            // row. Past the last field the assert does not stop execution, and the list indexer
            // throws.
            return this[m_iPullIndex++];
        }

        public void Pull(ref byte t)
        {
            t = Convert.ToByte(Pull());
        }

        public void Pull(ref float t)
        {
            t = Convert.ToSingle(Pull());
        }

        public void Pull(ref UInt16 t)
        {
            t = Convert.ToUInt16(Pull());
        }

        public void Pull(ref bool t)
        {
            int boolean = 0;
            // Booleans are stored as integers: "0" gives false and any other integer, such as "2",
            // gives true. Text like "true" fails inside ToInt32.
            Pull(ref boolean);
            t = Convert.ToBoolean(boolean);
        }

        public void Pull(ref UInt32 t)
        {
            t = Convert.ToUInt32(Pull());
        }

        public void Pull(ref int t)
        {
            t = Convert.ToInt32(Pull());
        }

        public void Pull(ref string t)
        {
            t = Pull();
        }

        public void Pull<T>(ref T t) where T : struct
        {
            if (!typeof(T).IsEnum) throw new Exception("T is not enum!");
            t = (T)Enum.Parse(typeof(T), Pull());
        }
    }
}
