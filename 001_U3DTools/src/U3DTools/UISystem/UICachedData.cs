/*
 * Keeps one lazily created, shared map from numeric ids to arbitrary objects for UI code. SetValue
 * inserts or overwrites, GetValue casts the stored object to the requested type, GetValue4Lua
 * returns it uncast, and RemoveValue deletes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace U3DTools.UISystem
{
    /// <summary>
    /// UI缓存器
    /// </summary>
    public class UICachedData
    {
        /// <summary>
        /// 获取或创建 缓存器 实例对象.
        /// </summary>
        public static UICachedData instance
        {
            get {
                if (m_instance == null)
                {
                    m_instance = new UICachedData ();
                }
                    
                return m_instance;
            }
        }

        /// <summary>
        /// 缓存容器.
        /// </summary>
        private Dictionary<UInt32, System.Object> m_dicData = null;

        /// <summary>
        /// 构造UI缓存器.
        /// </summary>
        public UICachedData()
        {
            m_dicData = new Dictionary<UInt32, System.Object> ();
        }

        /// <summary>
        /// 获取指定类型的缓存值
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="id">cacheID.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetValue<T>(UInt32 id)
        {
            // A missing id only triggers the assert; the indexer below then throws
            // KeyNotFoundException.
            Debug.AssertFormat(m_dicData.ContainsKey(id),"No such key : {0}",id);

            try{
                // Casting a boxed value needs the exact type: an int stored here fails when read
                // with T as long.
                return (T)m_dicData[id];
            }
            catch{
                // This catch replaces both a failed cast and a missing-key exception with the "not
                // type" message.
                throw new Exception (string.Format ("Cached value of :{0} not type : {1}", id, typeof(T)));
            }
        }

        /// <summary>
        /// 获取指定类型的缓存值（lua调用）
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="id">cacheID.</param>
        public object GetValue4Lua(UInt32 id)
        {
            Debug.AssertFormat(m_dicData.ContainsKey(id),"No such key : {0}",id);

            // A missing id makes this indexer throw KeyNotFoundException once the assert has run.
            return m_dicData [id];
        }

        /// <summary>
        /// 缓存值
        /// </summary>
        /// <returns>是否成功.</returns>
        /// <param name="id">id.</param>
        /// <param name="v">缓存值.</param>
        public bool SetValue(UInt32 id, System.Object v)
        {
            // Setting an existing id replaces its value, so this method always returns true.
            if (m_dicData.ContainsKey(id))
                m_dicData [id] = v;
            else
                m_dicData.Add (id, v);
            
            return true;
        }

        /// <summary>
        /// 移除缓存值.
        /// </summary>
        /// <returns>是否移除成功.</returns>
        /// <param name="id">缓存ID.</param>
        public bool RemoveValue(UInt32 id)
        {
            // Returns false for an unknown id.
            if (m_dicData.ContainsKey (id))
                return m_dicData.Remove (id);
            
            return false;
        }


        private static UICachedData m_instance = null;
    }
}
