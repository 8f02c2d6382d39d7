/*
 * Strikes a ground point ahead of the player after a warning delay. The delay is given in
 * milliseconds and passed on in seconds. The warning and explode model ids are pre-cached in the
 * pool when they are nonzero. The strike point is sent to the bullet in curve-local coordinates,
 * and the bullet converts it to a world position.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    public class MonsterAttack_Lightning : MonsterAttackBase
    {
        // 3 digits
        private uint m_dwWarningTimer;

        // model
        private uint m_dwExplodeModel;
        private uint m_dwWarningModel;

        public void SetWarningTimer(uint t)
        {
            m_dwWarningTimer = t;
        }

        public uint GetWarningTimer()
        {
            return m_dwWarningTimer;
        }

        public void SetExplodeModel(uint model)
        {
            m_dwExplodeModel = model;
            if (m_dwExplodeModel != 0)
                ObjectPoolManager.instance.CacheObject(m_dwExplodeModel, 10, 1000, 5, 10 * 1000);
        }

        public uint GetExplodeModel()
        {
            return m_dwExplodeModel;
        }

        public void SetWarningModel(uint model)
        {
            m_dwWarningModel = model;
            if (m_dwWarningModel != 0)
                ObjectPoolManager.instance.CacheObject(m_dwWarningModel, 10, 1000, 5, 10 * 1000);
        }

        public uint GetWarningModel()
        {
            return m_dwWarningModel;
        }

        public override void FireAttack(GridTargetAble p, uint attack)
        {
            // Milliseconds become seconds, so 800 gives 0.8.
            float t = m_dwWarningTimer * 0.001f;
            Vector3 tar = GameManager.instance.playerControl.GetAttackTargetPos();
            // The strike point moves ahead by one and a half times the player's travel during the
            // warning. A speed of 20 and a warning of 0.8 s put it 24 units ahead.
            Vector3 point = tar + new Vector3(0f, 0f, GameManager.instance.playerControl.GetRealSpeed() * t * 1.5f);
            // The strike height is taken from the attacker's y, not the player's.
            point.y = p.y;

            MonsterBullet_Lightning bullet = new MonsterBullet_Lightning(p.GetTrans(), GetWarningModel(), GetExplodeModel()
                , t, point, p.singleSceneMap.GetCurveSystem());

            bullet.SetAttack(attack);
            GameManager.instance.bulletControl.FireMonsterBullet(bullet);
        }


    }
}
