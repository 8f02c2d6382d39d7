/*
 * Defines a wall grid block that tests whether a z position lies within its span.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 格子_墙体
    /// </summary>
    public class GridWall : GridBlockBase
    {
        public GridWall(SingleSceneMap map)
            : base(map)
        {
        }

        /// <summary>
        /// 检查点位是否落在该墙体的范围内
        /// </summary>
        /// <param name="posZ">z坐标</param>
        /// <returns></returns>
        public bool CheckIn(float posZ)
        {
            // The span is inclusive with length scaled by 0.0001: z 5 and length 20000 cover 5 to
            // 7.
            return posZ >= z && posZ <= z + GetLength() * 0.0001f;
        }
    }
}
