/*
 * Fires one curve bullet at the ground point ahead of the player. Before that, three model ids are
 * set, and each nonzero id is pre-cached in the object pool. The bullet gets the warning, attack
 * and explode models, an aim rotation, a horizontal speed and the height difference. From those it
 * flies for MonsterBullet_Curve.FLY_TIME and then explodes.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    public class MonsterAttack_Curve : MonsterAttackBase
    {
        // model
        private uint m_dwAttackModel;
        private uint m_dwWarningModel;
        private uint m_dwExplodeModel;

        public void SetAttackModel(uint model)
        {
            m_dwAttackModel = model;
            // An id of 0 means no model and skips caching. The same rule holds in the other two
            // setters.
            if (m_dwAttackModel != 0)
                ObjectPoolManager.instance.CacheObject(m_dwAttackModel, 5, 1000, 5, 10 * 1000);
        }

        public uint GetAttackModel()
        {
            return m_dwAttackModel;
        }

        public void SetWarningModel(uint model)
        {
            m_dwWarningModel = model;
            if (m_dwWarningModel != 0)
                ObjectPoolManager.instance.CacheObject(m_dwWarningModel, 5, 1000, 5, 10 * 1000);
        }

        public uint GetWarningModel()
        {
            return m_dwWarningModel;
        }

        public void SetExplodeModel(uint model)
        {
            m_dwExplodeModel = model;
            if (m_dwExplodeModel != 0)
                ObjectPoolManager.instance.CacheObject(m_dwExplodeModel, 5, 1000, 5, 10 * 1000);
        }

        public uint GetExplodeModel()
        {
            return m_dwExplodeModel;
        }

        public override void FireAttack(GridTargetAble p, uint attack)
        {
            Vector3 startPos = p.GetLocalAttackerPoint();

            Vector3 tar = GameManager.instance.playerControl.GetAttackTargetPos();
            // The target moves ahead by one and a half times the distance the player covers in
            // FLY_TIME. With FLY_TIME at 1 and a speed of 20, the landing point is 30 units ahead
            // of the player.
            Vector3 targetPos = tar + new Vector3(0f, 0f, GameManager.instance.playerControl.GetRealSpeed() * MonsterBullet_Curve.FLY_TIME * 1.5f);
            // The landing height is the attacker's own y, so the yDis passed to the bullet is p.y
            // minus the launch point's y.
            targetPos.y = p.y;

            // The horizontal speed is set so the bullet covers the ground distance in exactly
            // FLY_TIME seconds.
            float spd = Vector3.Distance(startPos, new Vector3(targetPos.x, startPos.y, targetPos.z)) / MonsterBullet_Curve.FLY_TIME;
            Vector3 rotate = Quaternion.LookRotation(targetPos - startPos, Vector3.up).eulerAngles;
            MonsterBullet_Curve bullet = new MonsterBullet_Curve(p.GetTrans(), GetWarningModel(), GetAttackModel(), GetExplodeModel(), p.GetWorldAttackerPoint(),
                rotate, targetPos, spd, targetPos.y - startPos.y, startPos, p.singleSceneMap.GetCurveSystem());

            bullet.SetAttack(attack);
            GameManager.instance.bulletControl.FireMonsterBullet(bullet);

        }


    }
}
