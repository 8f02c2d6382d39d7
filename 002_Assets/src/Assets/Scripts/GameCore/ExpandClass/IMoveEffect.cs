/*
 * Contract to start and stop a movement effect on demand.
 */
using UnityEngine;

namespace ARunGame
{
    public interface IMoveEffect
    {
        void EffectStart();
        void EffectStop();
    }
}
