// Stand-in for ExtDebug, the outside debug-drawing helper that PlayerCharacterControl calls each frame to
// show the runner's probe box in Unity's scene view. There is no scene view here, so nothing is drawn.
using UnityEngine;

public static class ExtDebug
{
    public struct Box
    {
        public Vector3 origin;
        public Vector3 halfExtents;
        public Quaternion orientation;

        public Box(Vector3 origin, Vector3 halfExtents, Quaternion orientation)
        {
            this.origin = origin;
            this.halfExtents = halfExtents;
            this.orientation = orientation;
        }
    }

    public static void DrawBox(Box box, Color color) { }
}
