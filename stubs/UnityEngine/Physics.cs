// Stand-in for the Unity engine's physics (UnityEngine): box colliders and box casts, computed for real on
// the colliders of the scene. A box cast sweeps its box along the direction and hits every collider whose
// box, seen from the cast's orientation, the sweep enters; the trigger messages are sent by PlayerLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;

        public abstract Bounds bounds { get; }
        internal abstract Vector3[] WorldCorners();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Vector3[] WorldCorners()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 h = size * 0.5f;
            Vector3[] pts = new Vector3[8];
            for (int i = 0; i < 8; i++)
                pts[i] = m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
            return pts;
        }

        // As in Unity, a disabled collider or one of an inactive game object has empty bounds.
        public override Bounds bounds
        {
            get { return enabled && gameObject.activeInHierarchy ? Bounds.FromPoints(WorldCorners()) : new Bounds(); }
        }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class ControllerColliderHit { }

    public static class Physics
    {
        // Every collider is on every layer and none is a trigger, so layerMask and queryTriggerInteraction
        // select nothing away.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation,
            float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Quaternion toCast = Quaternion.Inverse(orientation);
            Vector3 origin = toCast * center;
            Vector3 dir = toCast * direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in PlayerLoop.SceneColliders())
            {
                Vector3[] pts = c.WorldCorners();
                for (int i = 0; i < pts.Length; i++)
                    pts[i] = toCast * pts[i];
                Bounds b = Bounds.FromPoints(pts);
                float distance;
                if (Sweep(origin, dir, b.min - halfExtents, b.max + halfExtents, maxDistance, out distance))
                    hits.Add(new RaycastHit { collider = c, distance = distance });
            }
            return hits.ToArray();
        }

        static bool Sweep(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, float maxDistance, out float distance)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(ds[a]) < 1e-8f)
                {
                    if (os[a] < los[a] || os[a] > his[a])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (los[a] - os[a]) / ds[a], t2 = (his[a] - os[a]) / ds[a];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            distance = Math.Max(enter, 0f);
            return enter <= exit && exit >= 0 && enter <= maxDistance;
        }
    }
}
