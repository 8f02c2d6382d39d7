/*
 * Throws a model forward and then brings it back to the owner. On the way out, it moves at SPEED_Z
 * along its facing, with a vertical arc under gravity G. With a target, it turns toward the target
 * every frame. The outward phase ends on the first hit or after MAX_ALIVE_TIME. The model then
 * flies straight back at one and a half times SPEED_Z until it is within 5 units in front of the
 * owner, and disposal is requested. SelfDispose releases the model and calls the optional reset
 * delegate.
 */
using UnityEngine;
using System;

namespace ARunGame
{
    public class PlayerBullet : BulletBase
    {
        private const float G = 30f;
        private const float SPEED_Z = 84f;
        private const float MAX_ALIVE_TIME = 0.6f;
        private GridTargetAble m_cTarget;

        // model
        private GameObject m_objAttModel;
        private Transform m_transBullet;

        private Action m_deleOnResetWeapon;

        /// <summary>
        /// This is true during the outward phase. Becoming false starts the return, which also
        /// stops collisions.
        /// </summary>
        private bool m_bForward = true;


        private float m_fSpeedY;
        private float m_fLastY = 0;


        public PlayerBullet(Transform owner, uint attModel, Vector3 attPos)
            : base(owner)
        {
            InitModel(attModel, attPos, m_transOwner.rotation);

            // The fixed vertical speed of 6.6 makes the arc peak at 0.22 s, with the 30 gravity
            // used by Move.
            m_fSpeedY = 6.6f;

        }

        public PlayerBullet(Transform owner, uint attModel, Vector3 attPos, GridTargetAble target)
            :base(owner)
        {
            m_cTarget = target;

            Quaternion qua = Quaternion.LookRotation(m_cTarget.GetWorldAttackTarget() - attPos, m_transOwner.up);
            InitModel(attModel, attPos, qua);

            // The target's offset is measured in the bullet's own frame: z is ahead, y is up.
            Vector3 tar = m_transBullet.InverseTransformPoint(m_cTarget.GetWorldAttackTarget());
            Vector3 p = new Vector3(tar.x, 0, tar.z);
            float dis = p.magnitude;
            float fallTime = dis / SPEED_Z;
            float height = tar.y;
            // The vertical speed is chosen so the arc meets the target height at fallTime. A
            // distance of 42 gives a fallTime of 0.5. A height of 1 then gives (1 + 0.5 * 30 *
            // 0.25) / 0.5 = 9.5, and 9.5 * 0.5 - 15 * 0.25 = 1.
            m_fSpeedY = (height + 0.5f * G * fallTime * fallTime) / fallTime;
        }
        
        public void SetResetDele(Action onReset)
        {
            m_deleOnResetWeapon = onReset;
        }

        private void InitModel(uint attModel, Vector3 attPos, Quaternion rotate)
        {
            m_objAttModel = ObjectPoolManager.instance.InstantiateObject(attModel, attPos, rotate.eulerAngles);
            m_transBullet = m_objAttModel.transform;

            m_cCollider = m_objAttModel.GetComponent<Collider>();
        }

        public override bool CheckCollider(Bounds other)
        {
            // A bullet that is returning can no longer hit anything.
            if (!m_bForward) return false;

            bool ret = base.CheckCollider(other);
            if (ret)
                m_bForward = false;

            return ret;
        }

        public override void SelfDispose()
        {
            DisposObject(m_objAttModel);
            if (m_deleOnResetWeapon != null)
                m_deleOnResetWeapon();
        }

        protected override void Move()
        {
            if (m_bForward)
            {
                if (m_fLiveTime >= MAX_ALIVE_TIME)
                {
                    m_bForward = false;
                }
                else
                {
                    // This is the total height gained since launch, from the kinematic formula.
                    float upY = m_fSpeedY * m_fLiveTime - 0.5f * G * m_fLiveTime * m_fLiveTime;
                    
                    if (m_cTarget != null)
                    {
                        Quaternion qua = Quaternion.LookRotation(m_cTarget.GetWorldAttackTarget() - m_transBullet.position, m_transOwner.up);
                        m_transBullet.rotation = qua;
                    }

                    // Only the change in height since the last frame is added, so the arc sits on
                    // top of the forward motion along the bullet's current up axis.
                    Vector3 deltaMove = m_transBullet.forward * SPEED_Z * Time.deltaTime + m_transBullet.up * (upY - m_fLastY);
                    m_transBullet.position += deltaMove;

                    m_fLastY = upY;

                }
            }
            else
            {
                // The return ends once the bullet is 5 units or less in front of the owner, or
                // anywhere behind, in the owner's local z.
                if (m_transOwner.InverseTransformPoint(m_transBullet.position).z <= 5)
                {
                    m_bNeedDispose = true;
                }
                else
                {
                    // The bullet moves straight toward the owner's current position, so it keeps
                    // up with a moving owner.
                    Vector3 delta = (m_transOwner.position - m_transBullet.position).normalized * SPEED_Z * 1.5f * Time.deltaTime;
                    m_transBullet.position += delta;
                }
                
            }
        }

    }
}
