// Stand-in for the Unity engine's assets (UnityEngine): Resources, text assets, asset bundles and WWW, and
// the serialization that Unity applies when it loads a prefab or instantiates an object.
//
// The game's Resources folder is copied beside the program. Resources.Load<TextAsset>(path) reads
// <path>.txt; any other asset is the placeholder <path>.json. A prefab placeholder is a JSON object:
//   { "name", "tag", "active", "position", "rotation" (Euler), "scale",
//     "components": [ { "type": "BoxCollider", "size": [1, 2, 1], ... } ], "children": [ ... ] }
// A component's other keys set its serialized fields: numbers, strings, enums by name, vectors as arrays,
// curves as [[time, value], ...], lists as arrays, [Serializable] classes as objects, game objects and
// components of the prefab as paths from its root ("" the root, "Model/Weapon" a grandchild), other assets
// as Resources paths or inline objects. Art (a material, a sound, a texture) is a blank placeholder object
// named by its path; LoadAll reads a JSON array of such objects. An asset bundle is a JSON object that maps
// each asset name to its placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Always true, because every operation in this stub finishes before it is returned; in
        /// Unity, isDone stays false while the loading is still going on.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_dicLoaded = new Dictionary<string, Object>();

        static string File(string path, string extension)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(typeof(T), path); }

        internal static Object Load(Type t, string path)
        {
            string key = t.FullName + ":" + path;
            Object asset;
            if (s_dicLoaded.TryGetValue(key, out asset) && asset)
                return asset;
            string file = File(path, t == typeof(TextAsset) ? ".txt" : ".json");
            if (!System.IO.File.Exists(file))
                return null;
            if (t == typeof(TextAsset))
                asset = new TextAsset { name = Path.GetFileName(path), text = System.IO.File.ReadAllText(file) };
            else
                asset = Serialization.FromJson(t, path, JsonDocument.Parse(System.IO.File.ReadAllText(file)).RootElement);
            s_dicLoaded[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Unity's LoadAll gathers every asset under a folder, but here the path names a single
            // JSON file that holds them all, and a missing file gives an empty array.
            string file = File(path, ".json");
            if (!System.IO.File.Exists(file))
                return new T[0];
            JsonElement all = JsonDocument.Parse(System.IO.File.ReadAllText(file)).RootElement;
            return all.EnumerateArray().Select(e => (T)Serialization.FromJson(typeof(T), path, e)).ToArray();
        }

        /// <summary>
        /// Frees nothing and leaves s_dicLoaded as it is; Unity unloads assets that nothing
        /// references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Reset() { s_dicLoaded.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundle : Object
    {
        Dictionary<string, JsonElement> m_dicAssets;
        readonly Dictionary<string, Object> m_dicLoaded = new Dictionary<string, Object>();

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            JsonElement all = JsonDocument.Parse(binary).RootElement;
            AssetBundle bundle = new AssetBundle { m_dicAssets = all.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.Clone()) };
            return new AssetBundleCreateRequest { assetBundle = bundle };
        }

        /// <summary>
        /// Gives the keys exactly as they are written in the JSON; Unity gives lowercase asset
        /// paths.
        /// </summary>
        public string[] GetAllAssetNames() { return m_dicAssets.Keys.ToArray(); }

        public T LoadAsset<T>(string name) where T : Object
        {
            string key = typeof(T).FullName + ":" + name;
            Object asset;
            if (!m_dicLoaded.TryGetValue(key, out asset))
            {
                JsonElement e;
                // Only an exact key is found; Unity's LoadAsset also takes the asset's short name
                // and ignores case.
                if (!m_dicAssets.TryGetValue(name, out e))
                    return null;
                asset = m_dicLoaded[key] = Serialization.FromJson(typeof(T), name, e);
            }
            return (T)asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in m_dicLoaded.Values)
                    o.DestroyNow();
            m_dicLoaded.Clear();
            m_dicAssets.Clear();
            DestroyNow();
        }
    }

    // Reads a local path or a file:// address; done at once.
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            try
            {
                bytes = System.IO.File.ReadAllBytes(url.StartsWith("file://") ? url.Substring("file://".Length) : url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone { get { return true; } }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public void Dispose() { }
    }

    static class Serialization
    {
        static readonly Dictionary<string, Type> s_dicTypes = new Dictionary<string, Type>();

        // The fields Unity serializes: public or [SerializeField], neither static, readonly nor [NonSerialized],
        // of a type that Unity serializes.
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t != typeof(object) && !typeof(Delegate).IsAssignableFrom(t));
        }

        static object Create(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- Instantiate: a game object is copied with its children and components; references inside the
        // copied hierarchy point into the copy, others stay. Other objects are copied field by field.

        internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            GameObject go = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (go == null)
            {
                Object copy = (Object)Create(original.GetType());
                CopyFields(original, copy, o => o);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneNode(go, null, map);
            clone.name = go.name + "(Clone)";
            Func<Object, Object> remap = o => { Object m; return map.TryGetValue(o, out m) ? m : o; };
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                    continue;
                if (pair.Key is ISerializationCallbackReceiver)
                    ((ISerializationCallbackReceiver)pair.Key).OnBeforeSerialize();
                CopyFields(pair.Key, pair.Value, remap);
                if (pair.Value is ISerializationCallbackReceiver)
                    ((ISerializationCallbackReceiver)pair.Value).OnAfterDeserialize();
            }
            if (position.HasValue)
                clone.transform.position = position.Value;
            if (rotation.HasValue)
                clone.transform.rotation = rotation.Value;
            PlayerLoop.AwakeTree(clone);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneNode(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name) { tag = src.tag };
            dst.m_bActive = src.m_bActive;
            foreach (Component c in src.m_lstComponents)
                if (!c.m_bDestroyed)
                    map[c] = dst.AddComponentRaw(c.GetType());
            map[src] = dst;
            Transform t = dst.transform;
            if (parent != null)
                t.SetParent(parent, false);
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            foreach (Transform child in src.transform.m_lstChildren)
                CloneNode(child.gameObject, t, map);
            return dst;
        }

        static void CopyFields(object src, object dst, Func<Object, Object> remap)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), remap));
        }

        static object CloneValue(object v, Func<Object, Object> remap)
        {
            // A null array, list or [Serializable] class value stays null in the copy; Unity's
            // serializer would give such a field an empty array or list or a new instance instead.
            if (v == null)
                return null;
            if (v is Object)
                return remap((Object)v);
            Type t = v.GetType();
            if (t.IsValueType || t == typeof(string))
                return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CloneValue(a.GetValue(i), remap), i);
                return copy;
            }
            if (v is IList)
            {
                IList copy = (IList)Create(t);
                foreach (object e in (IList)v)
                    copy.Add(CloneValue(e, remap));
                return copy;
            }
            object o = Create(t);
            CopyFields(v, o, remap);
            return o;
        }

        // ---- Placeholders: JSON to objects.

        internal static Object FromJson(Type t, string path, JsonElement e)
        {
            if (t == typeof(GameObject))
                return Prefab(e, Path.GetFileName(path));
            Object asset = (Object)Create(t);
            asset.name = path;
            SetFields(asset, e, null);
            return asset;
        }

        static GameObject Prefab(JsonElement e, string defaultName)
        {
            List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
            GameObject root = Node(e, null, defaultName, pending);
            Func<string, Type, object> resolve = (path, type) =>
            {
                GameObject go = root;
                foreach (string n in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Transform child = go.transform.m_lstChildren.FirstOrDefault(c => c.name == n);
                    if (child == null)
                        throw new FormatException(string.Format("prefab {0} has no child '{1}' in '{2}'", root.name, n, path));
                    go = child.gameObject;
                }
                object found = type == typeof(GameObject) ? go : (object)go.GetComponent(type);
                if (found == null)
                    throw new FormatException(string.Format("prefab {0} has no {1} at '{2}'", root.name, type.Name, path));
                return found;
            };
            foreach (KeyValuePair<object, JsonElement> p in pending)
            {
                SetFields(p.Key, p.Value, resolve);
                if (p.Key is ISerializationCallbackReceiver)
                    ((ISerializationCallbackReceiver)p.Key).OnAfterDeserialize();
            }
            return root;
        }

        static GameObject Node(JsonElement e, Transform parent, string defaultName, List<KeyValuePair<object, JsonElement>> pending)
        {
            JsonElement v;
            GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : defaultName, false);
            if (e.TryGetProperty("tag", out v))
                go.tag = v.GetString();
            if (e.TryGetProperty("active", out v))
                go.m_bActive = v.GetBoolean();
            if (e.TryGetProperty("components", out v))
                foreach (JsonElement c in v.EnumerateArray())
                    pending.Add(new KeyValuePair<object, JsonElement>(go.AddComponentRaw(ComponentType(c.GetProperty("type").GetString())), c));
            Transform t = go.transform;
            if (parent != null)
                t.SetParent(parent, false);
            if (e.TryGetProperty("position", out v))
                t.localPosition = (Vector3)Value(typeof(Vector3), v, null);
            if (e.TryGetProperty("rotation", out v))
                t.localRotation = (Quaternion)Value(typeof(Quaternion), v, null);
            if (e.TryGetProperty("scale", out v))
                t.localScale = (Vector3)Value(typeof(Vector3), v, null);
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement c in v.EnumerateArray())
                    Node(c, t, "GameObject", pending);
            return go;
        }

        static Type ComponentType(string name)
        {
            Type t;
            if (!s_dicTypes.TryGetValue(name, out t))
            {
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .FirstOrDefault(k => (k.Name == name || k.FullName == name) && typeof(Component).IsAssignableFrom(k));
                if (t == null)
                    throw new FormatException("no component type " + name);
                s_dicTypes[name] = t;
            }
            return t;
        }

        static void SetFields(object target, JsonElement obj, Func<string, Type, object> resolve)
        {
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                if (p.Name == "type" && target is Component)
                    continue;
                if (p.Name == "name" && target is Object && !(target is Component))
                {
                    ((Object)target).name = p.Value.GetString();
                    continue;
                }
                FieldInfo f = Fields(target.GetType()).FirstOrDefault(x => x.Name == p.Name);
                if (f == null)
                    throw new FormatException(string.Format("{0} has no serialized field '{1}'", target.GetType().Name, p.Name));
                f.SetValue(target, Value(f.FieldType, p.Value, resolve));
            }
        }

        static float[] Floats(JsonElement v) { return v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray(); }

        static object Value(Type t, JsonElement v, Func<string, Type, object> resolve)
        {
            if (v.ValueKind == JsonValueKind.Null)
                return null;
            if (t == typeof(string))
                return v.GetString();
            if (t == typeof(bool))
                return v.GetBoolean();
            if (t.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive)
                return Convert.ChangeType(v.GetDouble(), t);
            if (t == typeof(Vector3))
            {
                float[] a = Floats(v);
                return new Vector3(a[0], a[1], a[2]);
            }
            if (t == typeof(Quaternion))
            {
                float[] a = Floats(v);
                return a.Length == 4 ? new Quaternion(a[0], a[1], a[2], a[3]) : Quaternion.Euler(a[0], a[1], a[2]);
            }
            if (t == typeof(Keyframe))
            {
                float[] a = Floats(v);
                return new Keyframe(a[0], a[1], a.Length > 2 ? a[2] : 0f, a.Length > 3 ? a[3] : 0f);
            }
            if (t == typeof(AnimationCurve) && v.ValueKind == JsonValueKind.Array)
                return new AnimationCurve(v.EnumerateArray().Select(k => (Keyframe)Value(typeof(Keyframe), k, resolve)).ToArray());
            if (t.IsArray)
            {
                List<object> items = v.EnumerateArray().Select(x => Value(t.GetElementType(), x, resolve)).ToList();
                Array a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Create(t);
                foreach (JsonElement x in v.EnumerateArray())
                    l.Add(Value(t.GetGenericArguments()[0], x, resolve));
                return l;
            }
            if (typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t))
                return resolve(v.GetString(), t);
            if (typeof(Object).IsAssignableFrom(t))
                return v.ValueKind == JsonValueKind.String ? Resources.Load(t, v.GetString()) : FromJson(t, "", v);
            object o = Create(t);
            SetFields(o, v, resolve);
            return o;
        }
    }
}
