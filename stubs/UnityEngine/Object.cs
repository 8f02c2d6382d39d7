// Stand-in for the Unity engine's scene graph (UnityEngine): objects, game objects, components, transforms
// and behaviours. Destroyed objects compare equal to null, as in Unity. Not the engine: no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool m_bDestroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives the name alone; Unity's ToString adds the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Serialization.Clone(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Serialization.Clone(original, position, rotation);
            return clone;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) PlayerLoop.ScheduleDestroy(obj, t); }

        // Scenes are not loaded or unloaded by the stand-in, so every object already outlives its scene.
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { m_bDestroyed = true; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_lstComponents = new List<Component>();
        internal bool m_bActive = true;
        internal bool m_bInScene;          // false for prefabs loaded from Resources
        string m_szTag = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_bInScene = inScene;
            AttachTransform(new Transform());
            if (inScene)
                PlayerLoop.Register(this);
        }

        internal void AttachTransform(Transform t)
        {
            if (m_lstComponents.Count > 0)
                m_lstComponents.RemoveAt(0);
            t.m_gameObject = this;
            m_lstComponents.Insert(0, t);
        }

        public Transform transform { get { return (Transform)m_lstComponents[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when code sets a tag that is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_szTag; } set { m_szTag = value; } }
        public bool CompareTag(string t) { return m_szTag == t; }

        public bool activeSelf { get { return m_bActive; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parent;
                return m_bActive && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            m_bActive = value;
            if (value)
                PlayerLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type t)
        {
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            Component c = AddComponentRaw(t);
            if (m_bInScene && activeInHierarchy)
                PlayerLoop.Awake(c);
            return c;
        }

        // Adds the component alone; a transform replaces the game object's transform.
        internal Component AddComponentRaw(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            if (c is Transform)
            {
                Transform old = transform;
                AttachTransform((Transform)c);
                ((Transform)c).CopyFrom(old);
                return c;
            }
            c.m_gameObject = this;
            m_lstComponents.Add(c);
            return c;
        }

        internal Component GetComponent(Type t)
        {
            foreach (Component c in m_lstComponents)
                if (t.IsInstanceOfType(c) && !c.m_bDestroyed)
                    return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        // Inactive children are searched too: the game looks components up on models it has just hidden.
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>
        /// Components on inactive game objects are returned as well; Unity's overload without an
        /// includeInactive argument skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject go in transform.SelfAndDescendants())
                foreach (Component c in go.m_lstComponents)
                    if (c is T && !c.m_bDestroyed)
                        found.Add((T)(object)c);
            return found.ToArray();
        }

        // Finds an active game object of the scene by name.
        public static GameObject Find(string name)
        {
            return PlayerLoop.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (m_bDestroyed)
                return;
            foreach (Transform child in transform.m_lstChildren.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in m_lstComponents)
                c.m_bDestroyed = true;
            transform.Detach();
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            if (m_gameObject != null)
                m_gameObject.m_lstComponents.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub, so changing it runs no OnEnable or OnDisable; Unity's
        /// enabled property calls those on a MonoBehaviour.
        /// </summary>
        public bool enabled = true;
    }

    // Its messages (Awake, Start, Update, FixedUpdate, LateUpdate, OnTriggerEnter/Exit) are called by PlayerLoop.
    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken;
        internal bool m_bStarted;
    }

    public class Transform : Component
    {
        Vector3 m_localPosition = Vector3.zero;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;
        Transform m_parent;
        internal readonly List<Transform> m_lstChildren = new List<Transform>();

        internal void CopyFrom(Transform t)
        {
            m_localPosition = t.m_localPosition;
            m_localRotation = t.m_localRotation;
            m_localScale = t.m_localScale;
            Transform p = t.m_parent;
            if (p != null)
            {
                p.m_lstChildren[p.m_lstChildren.IndexOf(t)] = this;
                m_parent = p;
            }
            m_lstChildren.AddRange(t.m_lstChildren);
            foreach (Transform c in m_lstChildren)
                c.m_parent = this;
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return gameObject;
            foreach (Transform c in m_lstChildren.ToArray())
                foreach (GameObject go in c.SelfAndDescendants())
                    yield return go;
        }

        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public int childCount { get { return m_lstChildren.Count; } }
        public Transform GetChild(int index) { return m_lstChildren[index]; }

        public void SetAsFirstSibling()
        {
            // A root transform stays where it is in this stub; Unity moves a root object to the
            // front of its scene's root objects.
            if (m_parent == null)
                return;
            m_parent.m_lstChildren.Remove(this);
            m_parent.m_lstChildren.Insert(0, this);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        internal void Detach()
        {
            if (m_parent != null)
                m_parent.m_lstChildren.Remove(this);
            m_parent = null;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Detach();
            m_parent = p;
            if (p != null)
                p.m_lstChildren.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (gameObject.activeInHierarchy)
                PlayerLoop.AwakeTree(gameObject);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 InverseTransformPoint(Vector3 p) { return localToWorldMatrix.inverse.MultiplyPoint3x4(p); }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    /// <summary>
    /// None of Unity's RectTransform members, such as anchors, pivot, sizeDelta or rect, exist
    /// here, so it behaves as a plain Transform.
    /// </summary>
    public class RectTransform : Transform { }
}
