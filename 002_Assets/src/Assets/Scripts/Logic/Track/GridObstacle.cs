/*
 * Obstacle cell that caches its root collider at Init and can play a short self-destruct effect.
 */
using UnityEngine;
using U3DTools.TimerSystem;

namespace ARunGame
{
    public class GridObstacle : GridBlockBase
    {
        UnityEngine.Collider m_cCollider;

        public GridObstacle(SingleSceneMap map) : base(map)
        {
        }

        public UnityEngine.Collider GetCollider()
        {
            return m_cCollider;
        }

        public override void Init(GameObject obj)
        {
            base.Init(obj);
            m_cCollider = m_objSelf.GetComponent<UnityEngine.Collider>();
        }

        public void PlaySelfDestruct()
        {
            GameObject eff = null;

            // Spawns pooled effect 80619 at the cell's current position right away and returns it
            // to the pool after 0.5 seconds; both callbacks share the captured eff variable.
            Timer.instance.CreateTimer(false)
                .DoDirectly((float f) => { eff = ObjectPoolManager.instance.InstantiateObject(80619u, m_transSelf.position, Vector3.zero, null, false); })
                .OneShot(0.5f, (float f) => { ObjectPoolManager.instance.DestroyObject(eff); });
        }
    }
}
