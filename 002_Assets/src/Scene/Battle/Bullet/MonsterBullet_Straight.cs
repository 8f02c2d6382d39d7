/*
 * Moves in the curve's local space along its aim direction at a fixed speed. Each frame, the local
 * position is mapped to world through the curve point at its current z. The bullet is disposed
 * after twice the given time or on its first hit.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
    public class MonsterBullet_Straight : CurveFollowBullet
    {
        // model
        GameObject m_objAttModel;
        Transform m_transBullet;

        Matrix4x4 m_matrix;

        private float m_fSpeedZ;
        private float m_fTimer;

        public MonsterBullet_Straight(Transform owner, uint aModel, Vector3 startPos, Vector3 rotate, float speed, float timer, Vector3 lPos, CurveSystem.CurveSystem curveSys)
            : base( owner, lPos, curveSys)
        {
            m_fSpeedZ = speed;
            // The lifetime is twice the travel time, so a 0.5 s aim keeps the bullet for 1 s.
            m_fTimer = timer * 2f;

            // Only the rotation of this matrix matters, because Move uses MultiplyVector, which
            // ignores translation.
            m_matrix = Matrix4x4.TRS(lPos, Quaternion.Euler(rotate), Vector3.one);

            m_objAttModel = ObjectPoolManager.instance.InstantiateObject(aModel, startPos, rotate);
            m_transBullet = m_objAttModel.transform;

            m_cCollider = m_objAttModel.GetComponent<Collider>();
        }

        public override bool CheckCollider(Bounds other)
        {
            bool ret = base.CheckCollider(other);
            if (ret)
                m_bNeedDispose = true;

            return ret;
        }

        public override void SelfDispose()
        {
            DisposObject(m_objAttModel);
        }

        protected override void Move()
        {
            if (m_fLiveTime >= m_fTimer)
            {
                m_bNeedDispose = true;
            }
            else
            {
                // The local position moves along the rotated forward axis by speed times frame
                // time.
                m_v3LocalPos += m_matrix.MultiplyVector(new Vector3(0, 0, m_fSpeedZ) * Time.deltaTime);

                CurveControlPoint point = m_cCurveSystem.GetCurrentPoint(m_v3LocalPos.z);
                // This keeps the bullet on the track: the local x and y become offsets from the
                // curve point at the local z.
                m_transBullet.position = CurveSystem.CurveSystem.PositionTransfrom(point.position, point.rotation, new Vector3(m_v3LocalPos.x, m_v3LocalPos.y, 0f));
            }
        }
    }
}
