/*
 * Plane cell that, after base Init, searches its children for the collider tagged Plane and
 * exposes it.
 */
using UnityEngine;

namespace ARunGame
{
    public class GridPlane : GridBlockBase
    {
        UnityEngine.Collider m_cCollider;

        public GridPlane(SingleSceneMap map) : base(map)
        {
        }

        public UnityEngine.Collider GetCollider()
        {
            return m_cCollider;
        }

        public override void Init(GameObject obj)
        {
            base.Init(obj);
            UnityEngine.Collider[] cs = m_objSelf.GetComponentsInChildren<UnityEngine.Collider>();
            for (int i = 0; i < cs.Length; ++i)
            {
                // Later matches overwrite earlier ones, so the last tagged collider wins; if none
                // match, the collider stays null.
                if (!cs[i].CompareTag("Plane"))
                    continue;

                m_cCollider = cs[i];
            }
        }
    }
}
