using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 传送门: 显示目标跑道画面的渲染器.
    /// </summary>
    public class PortalHelper : MonoBehaviour, IPortalHelper
    {
        /// <summary>
        /// Assigned in the Inspector and returned as is by GetPortalRenderer.
        /// </summary>
        public Renderer PortalRenderer;

        public Renderer GetPortalRenderer() { return PortalRenderer; }
    }
}
