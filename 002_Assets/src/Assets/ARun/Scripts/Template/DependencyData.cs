/*
 * Static table where each record lists the IDs it directly depends on, in the first Count entries
 * of Dependencies.
 */
using U3DTools.StaticData;

namespace ARunGame
{
    public class DependencyData : StaticDataBase<uint, SingleDependencyData>
    {
        public DependencyData(string fileData) : base(fileData) { }

        /// <summary>
        /// 获取直接依赖数量
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public byte GetDependdencyCount(uint id)
        {
            return m_dicData[id].Count;
        }

        /// <summary>
        /// 获取依赖该ID的ID列表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public uint[] GetDependentIDs(uint id)
        {
            // The predicate matches records whose first Count dependencies include id. The matched
            // IDs are returned, or an empty array when TryMatchValue reports no match.
            uint[] m;
            if (this.m_dicData.TryMatchValue(out m, d =>
            {
                for (int i = 0; i < d.Count; i++)
                {
                    if (d.Dependencies[i] == id)
                        return true;
                }
                return false;
            })
                )
                return m;
            return new uint[0];
        }
    }
}
