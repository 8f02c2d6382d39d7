/*
 * Contract that passes a float value to a character's HP bar.
 */
using UnityEngine;

namespace ARunGame
{
    public interface ICharacHPBarHelper
    {
        void SetHPBar(float f);
    }
}
