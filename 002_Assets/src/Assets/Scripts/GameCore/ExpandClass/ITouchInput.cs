using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// Contract to switch touch input and rotation on and off separately.
    /// </summary>
    public interface ITouchInput
    {
        void EnableTouch();
        void DisableTouch();

        void EnableRotate();
        void DisableRotate();
    }
}
