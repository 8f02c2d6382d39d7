using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// Contract for stopping and restarting a trail on an object.
    /// </summary>
    public interface ITrailStoper
    {
        void StopTrail();

        void StartTrail();
    }
}
