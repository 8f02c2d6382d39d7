/*
 * Flies at a fixed horizontal speed, with vertical motion under gravity G supplied by the base
 * class. The arc is set so the bullet reaches the target height after timer seconds. The bullet is
 * disposed when it hits or when twice that time has passed.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    public class MonsterBullet_Parabola : NormalBullet
    {
        private const float G = 20;
        // model
        GameObject m_objAttModel;

        private float m_fSpeed;
        private float m_fTimer;

        public MonsterBullet_Parabola(Transform owner, uint aModel, Vector3 startPos, Vector3 rotate, float speed, float yDis, float timer, Vector3 lPos, CurveSystem.CurveSystem curveSys)
            :base( owner, lPos, curveSys, G)
        {
            m_fSpeed = speed;
            // The bullet lives twice the flight time, so a 0.5 s flight keeps it for 1 s. This
            // lets it continue past the aimed point.
            m_fTimer = timer * 2f;

            m_matrix = Matrix4x4.TRS(lPos, Quaternion.Euler(rotate), Vector3.one);

            // The vertical start speed is set so the bullet drops or rises by yDis exactly when
            // timer elapses.
            CalculateSpeedY(yDis, timer);
            
            m_objAttModel = ObjectPoolManager.instance.InstantiateObject(aModel, startPos, rotate);
            m_transBullet = m_objAttModel.transform;

            m_cCollider = m_objAttModel.GetComponent<Collider>();

        }

        public override bool CheckCollider(Bounds other)
        {
            bool ret = base.CheckCollider(other);
            // A hit ends the bullet, so it damages only once.
            if (ret)
                m_bNeedDispose = true;

            return ret;
        }

        protected override void Move()
        {
            if (m_fLiveTime >= m_fTimer)
            {
                m_bNeedDispose = true;
            }
            else
                MoveBullet(m_fSpeed);
        }

        public override void SelfDispose()
        {
            DisposObject(m_objAttModel);
        }

    }
}
