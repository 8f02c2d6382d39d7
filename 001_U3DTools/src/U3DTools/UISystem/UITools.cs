/*
 * A component on UI prefabs that maps "<name>_<TypeName>" keys to component references and lets
 * code look them up by name and type. Unity cannot serialize a Dictionary, so the serialization
 * callbacks copy it into the parallel _keys and _values lists before saving and rebuild it from
 * them after loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace U3DTools.UISystem
{
    /// <summary>
    /// UI工具
    /// </summary>
    public class UITools : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// 存储组件的Dictionary
        /// </summary>
        public Dictionary<string, Component> m_dicItems = new Dictionary<string, Component>();

        /// <summary>
        /// 引擎序列化前回调.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _keys.Clear();
            _values.Clear();

            for (int i = 0; i < m_dicItems.Count; i++)
            {
                // An unmodified Dictionary gives Keys and Values in the same order, so the two
                // lists stay aligned. Each ElementAt call walks from the start, though, which
                // makes this loop quadratic in the entry count.
                _keys.Add(m_dicItems.Keys.ElementAt(i));
                _values.Add(m_dicItems.Values.ElementAt(i));
            }
        }

        /// <summary>
        /// 引擎反序列化后回调.
        /// </summary>
        public void OnAfterDeserialize()
        {
            m_dicItems = new Dictionary<string, Component>();
            for (int i = 0; i < _keys.Count; i++)
            {
                // Add throws on a repeated key, and the loop relies on _values being at least as
                // long as _keys.
                m_dicItems.Add(_keys[i], _values[i]);
            }
        }

        /// <summary>
        /// 获取指定组件.
        /// </summary>
        /// <returns>指定组件.</returns>
        /// <param name="objName">组件Key.</param>
        /// <typeparam name="T">1st type parameter.</typeparam>
        public T GetComponet<T>(string objName) where T : Component
        {
            // A name of "Title" with T as Text gives the key "Title_Text". Only the short type
            // name is used, so same-named types in different namespaces share keys.
            string name = KeyMaker (objName, typeof(T));
            if (!m_dicItems.ContainsKey(name))
            {
                throw new System.Exception(string.Format("Cant find this key : '{0}' in GameObject : '{1}'", name, gameObject.name));
            }

            // The key already includes the type name, so the cast normally matches the stored
            // component.
            return (T)m_dicItems[name];
        }

        /// <summary>
        /// 获取指定组件(lua调用).
        /// </summary>
        /// <returns>指定组件.</returns>
        /// <param name="t">组件类型.</param>
        /// <param name="objName">组件Key.</param>
        public object GetComponet4Lua(System.Type t, string objName)
        {
            string name = KeyMaker (objName, t);
            if (!m_dicItems.ContainsKey(name))
            {
                throw new System.Exception(string.Format("Cant find this key : '{0}' in GameObject : '{1}'", name, gameObject.name));
            }

            return m_dicItems [name];
        }

        /// <summary>
        /// Key的生成方式.
        /// </summary>
        /// <returns>The maker.</returns>
        /// <param name="objName">Obj name.</param>
        /// <param name="_type">Type.</param>
        private string KeyMaker (string objName, System.Type _type)
        {
            // Shared by both lookups, so the key format must match how entries were stored.
            return string.Format("{0}_{1}", objName, _type.Name);
        }

        /// <summary>
        /// 存储关键字.
        /// </summary>
        [SerializeField]
        private List<string> _keys = new List<string>();

        /// <summary>
        /// 存储内容.
        /// </summary>
        [SerializeField]
        private List<Component> _values = new List<Component>();
    }
}
