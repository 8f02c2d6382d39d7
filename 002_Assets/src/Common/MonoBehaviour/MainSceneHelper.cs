/*
 * Holds inspector references to rotate helpers and to an extra model position.
 */
using UnityEngine;

namespace ARunGame
{
    public class MainSceneHelper : MonoBehaviour
    {
        public MainSceneRotateHelper[] positions;
        public Transform ExtraModelPosition;
    }
}
