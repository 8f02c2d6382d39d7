/*
 * Moves a box-collider character between two track frames given as matrices. The position is taken
 * into the current frame, placed into the next frame, and then corrected by box casts. A downward
 * cast snaps the character onto ground or rejects a step that is too high, and a sideways cast
 * shortens x movement before a Plane or Wall hit. InitMatrix must run before the first Move.
 */
using UnityEngine;

namespace ARunGame
{
    [RequireComponent(typeof(BoxCollider))]
    public class CharControl : MonoBehaviour
    {
        /// <summary>
        /// Sets the gap kept from hit surfaces, which is added to each cast length.
        /// </summary>
        public float skinWidth = 0.08f;
        public float upwardShiftFOffset = 0.5f;
        public float downwardShiftOffset = -0.2f;
        public float topRayPoint = 10;

        private Transform m_trans;
        private BoxCollider m_cCollider;
        private bool m_bIsGround = true;

        // 角色移动的引用变量
        private Vector3 m_v3Movement;
        private Matrix4x4 m_nowMatrix;
        private Matrix4x4 m_nextMatrix;

        /// <summary>
        /// Takes the third column as forward and the second as up, ignoring translation.
        /// </summary>
        public static Quaternion QuaternionFromMatrix(Matrix4x4 m) { 
return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1)); 
} 
        public Transform GetTrans() { return m_trans; }
        public BoxCollider GetCollider() { return m_cCollider; }
        public bool GetIsGround() { return m_bIsGround; }

        private void Awake()
        {
            m_trans = transform;
            m_cCollider = m_trans.GetComponent<BoxCollider>();
        }

        private void Update()
        {

        }

        public void InitMatrix()
        {
            m_nowMatrix = Matrix4x4.TRS(m_trans.position, m_trans.rotation, Vector3.one);
        }

        /// <summary>
        /// Returns false, leaving the position and current frame unchanged, when the ground ahead
        /// is too high. y is resolved before x, so the sideways cast starts at the corrected
        /// height.
        /// </summary>
        public bool Move(Matrix4x4 nextMatrix, Vector3 movement)
        {
            m_nextMatrix = nextMatrix;
            m_v3Movement = movement;

            Vector3 localNowPos = m_nowMatrix.inverse.MultiplyPoint3x4(m_trans.position);
            // Despite the name, this is a world position.
            Vector3 nextLocalPos = nextMatrix.MultiplyPoint3x4(localNowPos);

            if (!MovementYAxisChecker(nextLocalPos)) return false;

            localNowPos.y += m_v3Movement.y;
            nextLocalPos = nextMatrix.MultiplyPoint3x4(localNowPos);

            MovementXAxisChecker(nextLocalPos);

            localNowPos.x += m_v3Movement.x;
            nextLocalPos = nextMatrix.MultiplyPoint3x4(localNowPos);

            m_trans.position = nextLocalPos;
            m_trans.rotation = QuaternionFromMatrix(m_nextMatrix);
            m_nowMatrix = m_nextMatrix;
            return true;
        }

        private void MovementXAxisChecker(Vector3 pos)
        {
            if (m_v3Movement.x == 0.0f) return;

            Quaternion localrot = QuaternionFromMatrix(m_nextMatrix);
            Matrix4x4 boxMatrix = Matrix4x4.TRS(pos, localrot, Vector3.one);
            Vector3 center = boxMatrix.MultiplyPoint3x4(m_cCollider.center);
            Vector3 halfExt = m_cCollider.size * 0.5f;
            Vector3 direction = boxMatrix.MultiplyVector(m_v3Movement.x > 0 ? Vector3.right : Vector3.left);
            RaycastHit[] hits = Physics.BoxCastAll(center, halfExt, direction, localrot,
                Mathf.Abs(m_v3Movement.x) + skinWidth, ~0, QueryTriggerInteraction.Ignore);
            RaycastHit hit;
            if (GetHit(hits, out hit))
            {
                float sign = m_v3Movement.x > 0 ? 1 : -1;
                // The character stops skinWidth short of the hit: x 0.3 with a hit at 0.2 becomes
                // 0.12.
                m_v3Movement.x = sign * (hit.distance - skinWidth);
            }
        }

        private bool MovementYAxisChecker(Vector3 pos)
        {
            Quaternion localrot = QuaternionFromMatrix(m_nextMatrix);
            Matrix4x4 boxMatrix = Matrix4x4.TRS(pos, localrot, Vector3.one);
            Vector3 center = boxMatrix.MultiplyPoint3x4(
                Vector3.up * topRayPoint + m_cCollider.center);
            Vector3 halfExt = m_cCollider.size * 0.5f;
            Vector3 direction = boxMatrix.MultiplyVector(Vector3.down);
            float rayDistance = topRayPoint + skinWidth;
            // A negative y movement lengthens the cast, so falling looks further down.
            RaycastHit[] hits = Physics.BoxCastAll(center, halfExt, direction, localrot,
                rayDistance - m_v3Movement.y + 0.5f, ~0, QueryTriggerInteraction.Ignore);
            RaycastHit hit;
            if (GetHit(hits, out hit))
            {
                m_bIsGround = true;
                // len is the rise needed to rest on the hit, plus skinWidth. With the defaults, a
                // hit at 10.0 gives 0.08 and snaps onto the ground, a hit at 9.3 gives 0.78 and
                // blocks the move, and a hit at 10.3 gives -0.22, which leaves the character
                // airborne when y is 0.
                float len = rayDistance - hit.distance;

                if (len > upwardShiftFOffset)
                    return false;

                // With vertical movement, ground counts only if it is not below the planned y.
                if (len >= (m_v3Movement.y == 0f
                    ? downwardShiftOffset : m_v3Movement.y))
                    m_v3Movement.y = len;
                else m_bIsGround = false;
            }
            else m_bIsGround = false;
            return true;
        }

        /// <summary>
        /// Picks the nearest hit tagged Plane or Wall that is not the character itself; if there is
        /// none, returns false with a default hit.
        /// </summary>
        private bool GetHit(RaycastHit[] hits, out RaycastHit hit)
        {
            int index = -1;

            for (int i = 0; i < hits.Length; ++i)
            {
                if (!hits[i].transform.CompareTag("Plane")
                    && !hits[i].transform.CompareTag("Wall"))
                    continue;

                if (hits[i].transform == m_trans)
                    continue;

                if (index == -1) index = i;
                else if (hits[i].distance < hits[index].distance)
                    index = i;
            }

            if (index == -1)
            {
                hit = new RaycastHit();
                return false;
            }

            hit = hits[index];
            return true;
        }
    }
}
