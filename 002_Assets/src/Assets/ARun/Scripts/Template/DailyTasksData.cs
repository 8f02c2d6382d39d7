/*
 * Static table of daily task definitions, each tagged with a Group value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using U3DTools.StaticData;

namespace ARunGame
{
    public class DailyTasksData : StaticDataBase<uint, SingleDailyTaskData>
    {
        public DailyTasksData(string fileData) : base(fileData) { }

        /// <summary>
        /// Buckets task IDs by Group, then picks one at random per group. Random.Range excludes its
        /// upper bound, so the index stays in range. Groups {a,b,c} and {d} yield one of a, b or c,
        /// plus d.
        /// </summary>
        public List<uint> GetDailyTaskIDs()
        {
            Dictionary<byte, List<uint>> temp = new Dictionary<byte, List<uint>>();
            foreach (var item in this.m_dicData)
            {
                if (!temp.ContainsKey(item.Value.Group))
                    temp.Add(item.Value.Group, new List<uint>());
                temp[item.Value.Group].Add(item.Key);
            }
            List<uint> list = new List<uint>();
            foreach (var item in temp)
            {
                int index = UnityEngine.Random.Range(0, item.Value.Count);
                list.Add(item.Value[index]);
            }
            return list;
        }
    }
}
