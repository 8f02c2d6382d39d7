/*
 * Achievement definitions form chains linked by PreviousID, where a PreviousID of 0 marks the
 * start of a chain.
 */
using System.Collections.Generic;
using U3DTools.StaticData;

namespace ARunGame
{
    public class AchievementsData : StaticDataBase<uint, SingleAchievementData>
    {
        public AchievementsData(string fileData) : base(fileData) { }

        /// <summary>
        /// Finds the achievement whose PreviousID is id; if several match, the first one enumerated
        /// wins. Returns false with nextID 0 at the end of a chain.
        /// </summary>
        public bool GetNextAchievementID(uint id, out uint nextID)
        {
            foreach(var item in this.m_dicData)
            {
                if(item.Value.PreviousID == id)
                {
                    nextID = item.Value.GetKey();
                    return true;
                }
            }
            nextID = 0;
            return false;
        }

        public List<uint> GetFirstAchievements()
        {
            List<uint> list = new List<uint>();
            foreach (var item in this.m_dicData)
            {
                if (item.Value.PreviousID == 0)
                    list.Add(item.Key);
            }
            return list;
        }
    }
}
