/*
 * Portal cell that holds its target map, branch and SinglePortal link, and shows a render texture
 * on its own copy of the track material. Init creates that copy, SetPortalImage writes into it and
 * Destroy frees it, so Init must run before either of the other two.
 */
using UnityEngine;
using U3DTools.TimerSystem;

namespace ARunGame
{
    public class GridPortal : GridBlockBase
    {
        SinglePortal m_cSinglePortal;
        /// <summary>
        /// Stays uint.MaxValue until SetTargetMapID is called.
        /// </summary>
        uint m_dwTargetMapID = uint.MaxValue;
        uint m_dwBranchID;
        UnityEngine.Collider m_cCollider;
        UnityEngine.Renderer m_cRenderer;

        public GridPortal(SingleSceneMap map) : base(map)
        {
        }

        public uint GetTargetMapID()
        { return m_dwTargetMapID; }
        public void SetTargetMapID(uint id)
        { m_dwTargetMapID = id; }
        public SinglePortal GetPortal()
        { return m_cSinglePortal; }
        public void SetPortal(SinglePortal portal)
        { m_cSinglePortal = portal; }
        public uint GetBranchID()
        { return m_dwBranchID; }
        public void SetBranchID(uint id)
        { m_dwBranchID = id; }
        public UnityEngine.Collider GetCollider()
        { return m_cCollider; }

        public override void Init(GameObject obj)
        {
            base.Init(obj);
            m_cCollider = m_transSelf.GetComponent<UnityEngine.Collider>();
            m_cRenderer = m_transSelf.GetComponent<IPortalHelper>().GetPortalRenderer();
            // Working on a copy keeps SetPortalImage from changing the loaded material asset
            // itself.
            m_cRenderer.sharedMaterial = GameObject.Instantiate(Resources.Load<Material>("Track/TrackMat"));
        }

        public override void Destroy()
        {
            //销毁Init时复制的材质
            GameObject.Destroy(m_cRenderer.sharedMaterial);
            base.Destroy();
        }

        public void SetPortalImage(RenderTexture texure)
        {
            // Changes the texture on this portal's copy only.
            m_cRenderer.sharedMaterial.mainTexture = texure;
        }
    }
}
