/*
 * Defines a trigger grid block that only passes the scene map to its base class.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 格子_触发器
    /// </summary>
    public class GridTrigger : GridBlockBase
    {
        public GridTrigger(SingleSceneMap map)
            : base(map)
        {

        }
    }
}
