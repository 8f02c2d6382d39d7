/*
 * Fires GetCount() parabola bullets spread in a fan around the y axis. The fan centres on the
 * player, or on a point ahead of the player when tracing is on.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    public class MonsterAttack_Angle : MonsterAttack_MultipleBullet
    {
        private uint m_dwAngle;

        public uint GetAngle()
        {
            return m_dwAngle;
        }

        public void SetAngle(uint interval)
        {
            m_dwAngle = interval;
        }

        public override void FireAttack(GridTargetAble p, uint attack)
        {
            bool bEven = GetCount() % 2 == 0;
            // The angle is stored in ten-thousandths of a degree, so 100000 gives 10 degrees
            // between neighbouring bullets.
            Vector3 interval = new Vector3(0, m_dwAngle * 0.0001f, 0f);

            Vector3 startPos = p.GetLocalAttackerPoint();
            
            Vector3 tar = GetIsTrace() ? GetTargetPoint() : GameManager.instance.playerControl.GetAttackTargetPos();
            // This is the horizontal distance covered in GetTimer() seconds, so the bullets reach
            // the target's x and z when the timer runs out.
            float spd = Vector3.Distance(startPos, new Vector3(tar.x, startPos.y, tar.z)) / (GetTimer() * 0.001f);
            // Without tracing, every fan is centred on a fixed 180 degree yaw, whatever the
            // target's position.
            Vector3 rotate = GetIsTrace() ? Quaternion.LookRotation(tar - startPos, Vector3.up).eulerAngles : new Vector3(0, 180f, 0f);

            // This moves the first bullet to one edge so the fan is symmetric. With 4 bullets 10
            // degrees apart, i is 1 and the start shifts by 15, giving -15, -5, 5 and 15. With 3
            // bullets, i is 1 and the result is -10, 0 and 10.
            if (bEven)
            {
                int i = GetCount() / 2 - 1;
                rotate -= (i + 0.5f) * interval;
            }
            else
            {
                int i = (GetCount() - 1) / 2;
                rotate -= i * interval;
            }

            for (int i = 0; i < GetCount(); i++)
            {
                MonsterBullet_Parabola bullet = new MonsterBullet_Parabola(p.GetTrans(), GetAttackModel(), p.GetWorldAttackerPoint(), rotate + interval * i,
                    spd, tar.y - startPos.y, GetTimer() * 0.001f, startPos, p.singleSceneMap.GetCurveSystem());

                bullet.SetAttack(attack);
                GameManager.instance.bulletControl.FireMonsterBullet(bullet);
            }
        }
    }
}
