/*
 * Shows only the digit object at index num and hides the rest; a num at or past Numbers.Length
 * hides them all.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 关卡开场的关卡序号提示: 只显示对应序号的数字.
    /// </summary>
    public class SceneNumTipHelper : MonoBehaviour, ISceneNumTipHelper
    {
        public GameObject[] Numbers;

        public void ChangeNum(ushort num)
        {
            for (int i = 0; i < Numbers.Length; i++)
                Numbers[i].SetActive(i == num);
        }
    }
}
