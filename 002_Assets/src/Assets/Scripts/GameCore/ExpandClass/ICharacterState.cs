using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// Extends the state contract with a check whether attacking is allowed.
    /// </summary>
    interface ICharacterState : IState
    {
        bool CanAttack();
    }
}
