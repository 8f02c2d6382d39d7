/*
 * Switches the Effect object on with EffectStart and off with EffectStop; it keeps no other state.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 怪物移动时的特效.
    /// </summary>
    public class MoveEffect : MonoBehaviour, IMoveEffect
    {
        public GameObject Effect;

        public void EffectStart() { Effect.SetActive(true); }
        public void EffectStop() { Effect.SetActive(false); }
    }
}
