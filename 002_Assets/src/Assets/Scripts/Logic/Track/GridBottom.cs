/*
 * Plain bottom cell that adds nothing to GridBlockBase beyond its constructor.
 */
using UnityEngine;

namespace ARunGame
{
    public class GridBottom : GridBlockBase
    {
        public GridBottom(SingleSceneMap map) : base(map)
        {
        }
    }
}
