/*
 * Toggles the Baked object on with OnShowUp and off with OnHide; no other state is kept.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 合批网格: 物体出现时显示合并后的网格, 隐藏时收起.
    /// </summary>
    public class MeshBakerHelper : MonoBehaviour, IMeshBakerHelper
    {
        public GameObject Baked;

        public void OnShowUp() { Baked.SetActive(true); }
        public void OnHide() { Baked.SetActive(false); }
    }
}
