/*
 * Contract to toggle a rush effect and fetch screen-effect objects.
 */
using UnityEngine;

namespace ARunGame {
    public interface ICameraEffectHelper {
        void EnableRushEffect();

        void DisableRushEffect();

        GameObject GetRingScreenEffect();

        GameObject GetGetHitScreenEffect();

        GameObject GetGoldComboScreenEffect();
    }
}
