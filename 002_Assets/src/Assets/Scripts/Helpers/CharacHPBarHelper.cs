/*
 * Shows a bar's fill by scaling Bar along local x only, so 0.5 gives half its length; f is not
 * clamped.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 角色头顶的能量条: 按比例缩放.
    /// </summary>
    public class CharacHPBarHelper : MonoBehaviour, ICharacHPBarHelper
    {
        public Transform Bar;

        public void SetHPBar(float f)
        {
            Bar.localScale = new Vector3(f, 1, 1);
        }
    }
}
