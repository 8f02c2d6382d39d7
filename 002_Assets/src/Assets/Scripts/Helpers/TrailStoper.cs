/*
 * Toggles the Trail object: StopTrail hides it and StartTrail shows it again; nothing else is
 * kept.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 飞行推进器的拖尾.
    /// </summary>
    public class TrailStoper : MonoBehaviour, ITrailStoper
    {
        public GameObject Trail;

        public void StopTrail() { Trail.SetActive(false); }
        public void StartTrail() { Trail.SetActive(true); }
    }
}
