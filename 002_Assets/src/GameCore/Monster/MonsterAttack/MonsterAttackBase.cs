/*
 * Holds a firing delay in milliseconds and gives subclasses a target point moved forward by how
 * far the player travels during that delay.
 */
using UnityEngine;

namespace ARunGame
{
    public abstract class MonsterAttackBase
    {
        private uint m_dwTimer; // ms

        public abstract void FireAttack(GridTargetAble p, uint attack);

        public uint GetTimer()
        {
            return m_dwTimer;
        }

        public void SetTimer(uint timer)
        {
            m_dwTimer = timer;
        }

        protected Vector3 GetTargetPoint()
        {
            Vector3 tar = GameManager.instance.playerControl.GetAttackTargetPos();
            // The speed is multiplied by the delay in seconds, so a speed of 20 with a 500 ms
            // timer moves the target 10 units along z.
            tar.z += GameManager.instance.playerControl.GetRealSpeed() * GetTimer() * 0.001f;
            return tar;
        }
    }
}
