/*
 * Stays at a fixed point until m_fWarningTime passes. Until then only the optional warning model
 * is shown. On the first Move after that, the warning model is released and the explosion is
 * spawned. Disposal is requested when the explosion duration has also passed. The bullet never
 * moves and damages at most once.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    public class MonsterBullet_Lightning : CurveFollowBullet
    {
        private uint m_dwExplodeModel;

        private GameObject m_objWarningModel;
        private GameObject m_objExplodeModel;

        private Vector3 m_v3TargetPoint;
        private Quaternion m_targetRotation;

        private float m_fWarningTime;
        private float m_fExplodeTime;

        private bool m_bDamaged = false;

        public MonsterBullet_Lightning(Transform owner, uint wModel, uint eModel, float expTime, Vector3 lPos, CurveSystem.CurveSystem curveSys)
            : base( owner, lPos, curveSys)
        {
            CurveControlPoint point = m_cCurveSystem.GetCurrentPoint(lPos.z);
            // The strike point is given in curve-local coordinates. It becomes a world point
            // through the curve frame at its z, using its x and y as offsets.
            m_v3TargetPoint = CurveSystem.CurveSystem.PositionTransfrom(point.position, point.rotation, new Vector3(lPos.x,lPos.y,0f));
            m_targetRotation = point.rotation;

            // The warning time is in seconds and also sets when the explosion begins.
            m_fWarningTime = expTime;
            m_dwExplodeModel = eModel;

            if (wModel != 0)
                m_objWarningModel = ObjectPoolManager.instance.InstantiateObject(wModel, m_v3TargetPoint, m_targetRotation.eulerAngles);
        }

        public override bool CheckCollider(Bounds other)
        {
            // After the first hit, further checks return false, so one strike damages only once.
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

            // The collider comes from the explosion model, so the strike area is the explosion's
            // shape.
            m_cCollider = m_objExplodeModel.GetComponent<Collider>();
        }

        protected override void Move()
        {
            // Nothing happens while the warning time runs.
            if (m_fLiveTime <= m_fWarningTime) return;

            // The first frame past the warning spawns the explosion. Later frames wait until
            // warning plus explosion time has elapsed. For example, 0.8 s plus 1 s requests
            // disposal at 1.8 s.
            if (m_objExplodeModel == null)
            {
                DisposObject(m_objWarningModel);
                InitExplode();
            }
            else if (m_fLiveTime >= m_fWarningTime + m_fExplodeTime)
                m_bNeedDispose = true; 
        }

        public override void SelfDispose()
        {
            DisposObject(m_objWarningModel);
            DisposObject(m_objExplodeModel);
        }
    }
}
