using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    /// <summary>
    /// Fires GetCount() straight bullets side by side, spaced along the aim direction's local x
    /// axis. Each offset is first placed in the frame of the launch point and aim rotation. It is
    /// then mapped to world space through the curve point at the attacker's z. The bullets keep
    /// following the curve as they fly.
    /// </summary>
    public class MonsterAttack_Parallel : MonsterAttack_MultipleBullet
    {
        private uint m_dwInterval;

        public uint GetInterval()
        {
            return m_dwInterval;
        }

        public void SetInterval(uint interval)
        {
            m_dwInterval = interval;
        }

        public override void FireAttack(GridTargetAble p, uint attack)
        {
            bool bEven = GetCount() % 2 == 0;
            // The spacing is stored in ten-thousandths of a unit, so 20000 puts bullets 2 units
            // apart.
            Vector3 interval = new Vector3(m_dwInterval * 0.0001f, 0f, 0f);

            Vector3 startPos = p.GetLocalAttackerPoint();
            
            Vector3 tar = GetIsTrace() ? GetTargetPoint() : GameManager.instance.playerControl.GetAttackTargetPos();
            float spd = Vector3.Distance(startPos, new Vector3(tar.x, startPos.y, tar.z)) / (GetTimer() * 0.001f);
            Vector3 rotate = GetIsTrace() ? Quaternion.LookRotation(tar - startPos, Vector3.up).eulerAngles : new Vector3(0, 180f, 0f);

            // This frame turns sideways offsets into curve-local positions around the launch
            // point, rotated to the aim direction.
            Matrix4x4 matrixInterval = Matrix4x4.TRS(startPos, Quaternion.Euler(rotate), Vector3.one);

            // halfCount centres the row. With 4 bullets 2 units apart, halfCount is 1 and the
            // offsets (i - 1.5) * 2 give -3, -1, 1 and 3. With 3 bullets, the offsets (i - 1) * 2
            // give -2, 0 and 2.
            int halfCount;
            if (bEven)
            {
                halfCount = GetCount() / 2 - 1;
            }
            else
            {
                halfCount = (GetCount() - 1) / 2;
            }

            // This is the curve frame at the attacker's z. It turns curve-local positions into
            // world positions.
            CurveControlPoint point = p.singleSceneMap.GetCurveSystem().GetCurrentPoint(p.z);
            Matrix4x4 matrixPoint = Matrix4x4.TRS(point.position, point.rotation, Vector3.one);

            for (int i = 0; i < GetCount(); i++)
            {
                Vector3 localInterval;
                if (bEven)
                    localInterval = (i - (halfCount + 0.5f)) * interval;
                else
                    localInterval = (i - halfCount) * interval;

                Vector3 localPosition = matrixInterval.MultiplyPoint3x4(localInterval);

                // The z of p.z is subtracted because matrixPoint's origin already lies at that
                // distance along the curve. Only the z offset relative to the attacker remains.
                Vector3 position = matrixPoint.MultiplyPoint3x4(localPosition - new Vector3(0f, 0f, p.z));

                MonsterBullet_Straight bullet = new MonsterBullet_Straight(p.GetTrans(), GetAttackModel(), position, rotate, spd,
                    GetTimer() * 0.001f, localPosition, p.singleSceneMap.GetCurveSystem());

                bullet.SetAttack(attack);
                GameManager.instance.bulletControl.FireMonsterBullet(bullet);

            }


        }
    }
}
