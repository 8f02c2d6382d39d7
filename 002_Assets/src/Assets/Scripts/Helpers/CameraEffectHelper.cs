/*
 * Holds the main camera's screen-effect objects. Rush is switched on and off here with SetActive.
 * The ring, hit and gold-combo objects are only handed out by their getters, and this class keeps
 * no state of its own.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 主相机上的屏幕特效.
    /// </summary>
    public class CameraEffectHelper : MonoBehaviour, ICameraEffectHelper
    {
        public GameObject RushEffect;
        public GameObject RingScreenEffect;
        public GameObject GetHitScreenEffect;
        public GameObject GoldComboScreenEffect;

        public void EnableRushEffect() { RushEffect.SetActive(true); }
        public void DisableRushEffect() { RushEffect.SetActive(false); }
        public GameObject GetRingScreenEffect() { return RingScreenEffect; }
        public GameObject GetGetHitScreenEffect() { return GetHitScreenEffect; }
        public GameObject GetGoldComboScreenEffect() { return GoldComboScreenEffect; }
    }
}
