/*
 * A lazily created single registry of object pools, keyed by resource id. CacheObject creates a
 * pool and queues it for preloading. The constructor hooks OnUpdate into SupportBehaviour's update
 * delegate, so each frame the queue is worked through under the per-frame budget and every pool
 * runs its self-destruct check. InstantiateObject and DestroyObject pass work to the right pool;
 * DestroyObject finds it by parsing the instance name.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using U3DTools;
using U3DTools.Utility;


namespace ARunGame
{
    public class ObjectPoolManager
    {
        public static ObjectPoolManager instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new ObjectPoolManager();
                return m_instance;
            }
        }

        public int GetNeedLoadCount{
            get {
                return m_lstPreLoad.Count;
            }
        }

        public bool CacheCompleteState
        {
            get
            {
                return m_lstPreLoad.Count == 0;
            }
        }

        /// <summary>
        /// A value of -1 makes each pool load its whole preload amount in a single frame.
        /// </summary>
        int m_iPreloadPerframe = -1;

        public void SetPreloadPreFrame(int count)
        {
            m_iPreloadPerframe = count;
        }
        
        public int GetPoolCount()
        {
            return m_dicObjectPools.Count;
        }

        public int GetTotalItemCount()
        {
            int count = 0;
            foreach (var poolItem in m_dicObjectPools)
            {
                count += poolItem.Value.GetCachedCount();
            }
            return count;
        }

        /// <summary>
        /// Returns false and leaves the existing pool untouched when the id is already registered.
        /// </summary>
        public bool CacheObject(uint id, ushort preloadCount, ushort maxCount, ushort minCount, uint selfDestruct = uint.MaxValue)
        {
            if (m_dicObjectPools.ContainsKey(id))
                return false;

            ObjectPool pool = new ObjectPool();
            pool.Init(id, preloadCount, maxCount, minCount, selfDestruct);
            m_dicObjectPools.Add(id, pool);
            m_lstPreLoad.Add(id);

            return true;
        }

        public GameObject InstantiateObject(uint id, Vector3 pos, Vector3 rotate, Transform parent = null, bool isLocal = false)
        {
            Debug.AssertFormat(m_dicObjectPools.ContainsKey(id), "id : {0} not cached!", id);
            return m_dicObjectPools[id].Instantiate(pos, rotate, parent, isLocal);
        }

        public bool DestroyObject(GameObject obj)
        {
            // Expects names of the form resource id, underscore, instance id, as ObjectPool
            // assigns them; a name that fails to convert is caught and yields false.
            var splittedObj = obj.name.Split('_');
            Debug.AssertFormat(splittedObj.Length == 2, "try to destroy unknown gameobject : {0}", obj.name);
            
            try
            {
                var resourceId = Convert.ToUInt32(splittedObj[0]);
                Debug.AssertFormat(m_dicObjectPools.ContainsKey(resourceId), "id : {0} not cached!", resourceId);
                var objectId = Convert.ToUInt32(splittedObj[1]);
                return m_dicObjectPools[resourceId].Destroy(objectId);
            }
            catch
            {
                Debug.AssertFormat(false, "try to destroy unknown gameobject : {0}", obj.name);
                return false;
            }
        }

        /// <summary>
        /// Disposes and forgets the pool, and also drops it from the preload queue if it is still
        /// waiting there.
        /// </summary>
        public bool DisposePool(uint id)
        {
            Debug.AssertFormat(m_dicObjectPools.ContainsKey(id), "id : {0} not cached!", id);
            m_dicObjectPools[id].Dispose();
            m_dicObjectPools.Remove(id);
            m_lstPreLoad.Remove(id);
            return true;
        }

        ObjectPoolManager()
        {
            m_dicObjectPools = new Dictionary<uint, ObjectPool>();
            m_lstPreLoad = new List<uint>();
            SupportBehaviour.instance.m_deleOnUpdate += OnUpdate;
        }

        /// <summary>
        /// Each frame, preloading runs before the self-destruct checks.
        /// </summary>
        private void OnUpdate()
        {
            LoadPreframe();
            foreach (var item in m_dicObjectPools)
                item.Value.OnUpdate();
        }
        List<int> removeList = new List<int>();
        void LoadPreframe()
        {
            if (m_lstPreLoad.Count == 0)
                return;

            removeList.Clear();
            // One budget is shared by the queued pools in order. The loop stops at the first pool
            // that uses it up, so that pool stays queued for the next frame.
            int loadCount = this.m_iPreloadPerframe;
            for (int i = 0; i < m_lstPreLoad.Count; ++i)
            {
                uint id = m_lstPreLoad[i];
                if (!m_dicObjectPools[id].PreLoad(ref loadCount))
                    break;               
            	removeList.Add(i);
            }

            // removeList holds consecutive indices starting at 0, so removing position i from the
            // back removes exactly the pools that finished.
            for (int i = removeList.Count - 1; i >= 0; --i)
            {
                m_lstPreLoad.RemoveAt(i);
            }
        }

        static ObjectPoolManager m_instance = null;
        Dictionary<uint, ObjectPool> m_dicObjectPools;
        List<uint> m_lstPreLoad;
    }
}
