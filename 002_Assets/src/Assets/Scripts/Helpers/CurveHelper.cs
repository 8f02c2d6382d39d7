/*
 * Sets the world's bend as two global shader floats, so every shader that reads _CurveX and
 * _CurveY picks up the change at once.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 弯曲世界: 把地图的弯曲值交给弯曲着色器(全局属性_CurveX, _CurveY).
    /// </summary>
    public class CurveHelper : MonoBehaviour, ICurveHelper
    {
        public void ChangeCurve(float x, float y)
        {
            Shader.SetGlobalFloat("_CurveX", x);
            Shader.SetGlobalFloat("_CurveY", y);
        }
    }
}
