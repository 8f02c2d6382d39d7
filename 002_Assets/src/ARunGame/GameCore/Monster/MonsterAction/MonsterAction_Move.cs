/*
 * Holds move action data; the move state copies the direction and uses it as a per-second
 * velocity.
 */
using UnityEngine;

namespace ARunGame
{
    public class MonsterAction_Move : MonsterAction
    {
        private Vector3 m_v3Direction;

        public Vector3 GetDirection()
        {
            return m_v3Direction;
        }

        public void SetDirection(Vector3 point)
        {
            m_v3Direction = point;
        }
    }
}
