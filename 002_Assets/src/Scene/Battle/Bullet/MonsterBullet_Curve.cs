/*
 * Runs in three phases, timed by the inherited m_fLiveTime. During the flight phase, up to
 * FLY_TIME, the bullet moves at a fixed horizontal speed. Vertical motion comes from the base
 * class with gravity G, set so the bullet drops by yDis in FLY_TIME. On the first Move past
 * FLY_TIME, the attack and warning models are released and the explosion is spawned at the target
 * point. Disposal is requested once the explosion's duration has also passed. The bullet deals
 * damage at most once.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    public class MonsterBullet_Curve : NormalBullet
    {
        public const float FLY_TIME = 1f;
        private const float G = 60;
        private uint m_dwExplodeModel;

        // model
        GameObject m_objWarningModel;
        GameObject m_objExplodeModel;
        GameObject m_objAttModel;

        /// <summary>
        /// This world point is found from the curve point at the target's z plus its x and y
        /// offsets. The warning and the explosion are both placed here.
        /// </summary>
        private Vector3 m_v3TargetPoint;
        private Quaternion m_targetRotation;

        private float m_fSpeed;
        private float m_fExplodeTime;

        /// <summary>
        /// Once a hit registers, later CheckCollider calls return false, so the bullet damages only
        /// once.
        /// </summary>
        private bool m_bDamaged = false;

        public MonsterBullet_Curve(Transform owner, uint wModel, uint aModel, uint eModel, Vector3 startPos, Vector3 rotate, Vector3 targetPos, float speed, float yDis, Vector3 lPos, CurveSystem.CurveSystem curveSys)
            :base( owner, lPos, curveSys, G)
        {
            m_dwExplodeModel = eModel;

            m_fSpeed = speed;

            // The matrix gives the flight frame: the curve-local launch point, rotated toward the
            // target.
            m_matrix = Matrix4x4.TRS(lPos, Quaternion.Euler(rotate), Vector3.one);

            CalculateSpeedY(yDis, MonsterBullet_Curve.FLY_TIME);

            // m_transBullet follows the attack model during flight.
            m_objAttModel = ObjectPoolManager.instance.InstantiateObject(aModel, startPos, rotate);
            m_transBullet = m_objAttModel.transform;

            CurveControlPoint point = m_cCurveSystem.GetCurrentPoint(targetPos.z);
            m_v3TargetPoint = CurveSystem.CurveSystem.PositionTransfrom(point.position, point.rotation, new Vector3(targetPos.x, targetPos.y, 0f));
            m_targetRotation = point.rotation;

            // A warning id of 0 means no warning marker appears while the bullet flies.
            if (wModel != 0)
                m_objWarningModel = ObjectPoolManager.instance.InstantiateObject(wModel, m_v3TargetPoint, m_targetRotation.eulerAngles);
        }

        public override bool CheckCollider(Bounds other)
        {
            if (m_bDamaged) return false;

            bool ret = base.CheckCollider(other);
            if (ret)
                m_bDamaged = true;

            return ret;
        }

        private void InitExplode()
        {
            m_objExplodeModel = ObjectPoolManager.instance.InstantiateObject(m_dwExplodeModel, m_v3TargetPoint, m_targetRotation.eulerAngles);
            ParticleSystem particle = m_objExplodeModel.GetComponent<ParticleSystem>();
            // Without a particle system the explosion lasts 1 second. Otherwise it lasts for the
            // particle system's duration.
            if (particle == null)
                m_fExplodeTime = 1f;
            else
            {
                m_fExplodeTime = particle.duration;
                particle.Play();
            }

            // This class assigns the collider only here, from the explosion model.
            m_cCollider = m_objExplodeModel.GetComponent<Collider>();
        }

        /// <summary>
        /// With an explosion of 2 seconds, the bullet flies until 1 s, explodes on the next frame,
        /// and requests disposal once m_fLiveTime reaches 3 s.
        /// </summary>
        protected override void Move()
        {
            if (m_fLiveTime <= FLY_TIME)
            {
                MoveBullet(m_fSpeed);
            }
            else if (m_objExplodeModel == null)
            {
                DisposObject(m_objAttModel);
                DisposObject(m_objWarningModel);
                InitExplode();
            }
            else if (m_fLiveTime >= FLY_TIME + m_fExplodeTime)
            {
                m_bNeedDispose = true;
            }
        }

        public override void SelfDispose()
        {
            DisposObject(m_objAttModel);
            DisposObject(m_objWarningModel);
            DisposObject(m_objExplodeModel);
        }
    }
}
