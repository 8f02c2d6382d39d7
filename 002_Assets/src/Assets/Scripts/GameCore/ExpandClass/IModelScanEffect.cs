/*
 * Contract to start a scan effect with a callback for its end.
 */
using UnityEngine;
using System;

namespace ARunGame
{
    public interface IModelScanEffect
    {
        void StartEffect(Action onOver);
    }
}
