/*
 * Splits text on '\n' and makes a DataRow from each line, skipping blank lines and lines that
 * start with "//" or a tab.
 */
using System;
using System.Collections.Generic;

namespace U3DTools.StaticData
{
    /// <summary>
    /// 静态数据表
    /// </summary>
    public class DataTable : List<DataRow>
    {
        /// <summary>
        /// 读取静态数据表
        /// </summary>
        /// <param name="data"></param>
        public DataTable(string data)
        {
            var lines = data.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].StartsWith("//") || String.IsNullOrWhiteSpace(lines[i]) || lines[i].StartsWith("\t")) continue;
                // Trimming '\r' keeps Windows line endings out of the last field.
                Add(new DataRow(lines[i].Trim(' ', '\r')));
            }
        }
    }
}
