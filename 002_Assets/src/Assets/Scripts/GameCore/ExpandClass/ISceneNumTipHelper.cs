/*
 * Contract for updating a displayed number tip with a ushort.
 */
using UnityEngine;

namespace ARunGame
{
    public interface ISceneNumTipHelper
    {
        void ChangeNum(ushort num);
    }
}
