/*
 * Keeps a pool of reusable GameObjects built from one prefab for a single resource id. Each
 * instance is tracked by a running id in a dictionary, and the ids are split between an active
 * list (oldest first) and a hidden list. Init must run first, because it creates the pool's parent
 * object and loads the prefab. PreLoad then fills hidden instances up to the preload count,
 * Instantiate hands them out, Destroy hides them again, and OnUpdate removes hidden instances that
 * stayed unused long enough.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using U3DTools;
using U3DTools.Assets;
namespace ARunGame
{
    public class ObjectPool
    {
        public ObjectPool()
        {
            m_dicObjects = new Dictionary<uint, SinlgePoolObject>();
            m_lstActive = new List<uint>();
            m_lstHidden = new List<uint>();
        }

        public int GetCachedCount()
        {
            return m_dicObjects.Count;
        }
        
        public void Init(uint id, ushort preloadCount, ushort maxCount, ushort minCount, uint selfDestruct)
        {
            m_dwResourceID = id;
            m_wPreLoadCount = preloadCount;
            m_wMaxCount = maxCount;
            m_wMinCount = minCount;
            m_dwSelfDestructTime = selfDestruct;

            m_objParent = new GameObject(string.Format("Pool_{0}", m_dwResourceID));
            m_transParent = m_objParent.transform;
            m_objPrefab = AssetsManager.instance.LoadAsset<GameObject>(id);
        }

        /// <summary>
        /// A negative count loads the full preload amount at once and reports done; otherwise count
        /// is a shared budget that is reduced in place. With preload 10, 4 already loaded and a
        /// budget of 3, it loads 3, sets count to 0 and returns false. With a budget of 8, it loads
        /// 6, sets count to 2 and returns true.
        /// </summary>
        public bool PreLoad(ref int count)
        {
            if (count < 0)
            {
                for (int i = 0; i < m_wPreLoadCount; ++i)
                    LoadNewInstance();
                return true;
            }
            else {
                int remainCount = m_wPreLoadCount - m_wLoadedObjectCount;
                Debug.Assert(remainCount >= 0, "nothing left");
                if (remainCount > count)
                {
                    for (int i = 0; i < count; ++i)
                        LoadNewInstance();
                    count = 0;
                    return false;
                }
                else
                {
                    for (int i = 0; i < remainCount; ++i)
                        LoadNewInstance();
                    count -= remainCount;
                    return true;
                }
            }
        }

        /// <summary>
        /// Refuses once the loaded total reaches the maximum. Each instance is named as resource
        /// id, underscore, four-digit instance id (1001 and 7 give 1001_0007), and the manager
        /// later parses this name to route destruction.
        /// </summary>
        bool LoadNewInstance()
        {
            if (m_wLoadedObjectCount >= m_wMaxCount)
                return false;

            uint id = m_dwObjectIDCount++;
            SinlgePoolObject newObject = new SinlgePoolObject(id);
            newObject.PreLoad(m_objPrefab);
            newObject.SetParent(m_transParent);
            newObject.GetGameObject().name = string.Format("{0}_{1}", m_dwResourceID, id.ToString("0000"));
            m_dicObjects.Add(id, newObject);
            m_lstHidden.Add(id);
            m_wLoadedObjectCount++;

            return true;
        }

        public GameObject Instantiate(Vector3 pos, Vector3 rotate, Transform parent, bool isLocal)
        {
            uint id;
            // When nothing is hidden and the maximum is reached, the oldest active instance is
            // taken over and moved to the end of the list as the newest.
            if (m_lstHidden.Count == 0 && !LoadNewInstance())
            {
                Debug.Assert(m_lstActive.Count > 0, "what the fuck");
                id = m_lstActive[0];
                //重用最早的物体, 移到末尾
                m_lstActive.RemoveAt(0);
                m_lstActive.Add(id);
            }
            else
            {
                id = m_lstHidden[0];
                m_lstHidden.RemoveAt(0);
                m_lstActive.Add(id);
            }

            if(parent != null)
                m_dicObjects[id].SetParent(parent);
            m_dicObjects[id].SetAttribute(pos, rotate, isLocal);
            m_dicObjects[id].Show();

            return m_dicObjects[id].GetGameObject();
        }

        public void OnUpdate()
        {
            // uint.MaxValue turns self-destruction off. Otherwise at most the loaded count minus
            // the minimum is removed, so the pool never drops below its minimum.
            if (m_dwSelfDestructTime == uint.MaxValue)
                return;
            removeIndex.Clear();
            int removeCount = m_wLoadedObjectCount - m_wMinCount;
            for (int i = 0; i < m_lstHidden.Count && removeCount > 0; ++i)
            {
                uint id = m_lstHidden[i];
                if(m_dicObjects[id].CheckCanSelfDestruct(m_dwSelfDestructTime))
                {
                    removeIndex.Add(i);
                    removeCount--;
                }
            }

            // Removing from the highest index down keeps the stored lower indices valid.
            for (int i = removeIndex.Count - 1; i >= 0; --i)
            {
                var id = m_lstHidden[removeIndex[i]];
                m_dicObjects[id].Dispose();
                m_lstHidden.RemoveAt(removeIndex[i]);
                m_dicObjects.Remove(id);
                m_wLoadedObjectCount--;
            }
        }

        /// <summary>
        /// Returns false for ids that are not currently active; otherwise hides the instance and
        /// moves it back under the pool's parent.
        /// </summary>
        public bool Destroy(uint id)
        {
            var index = m_lstActive.IndexOf(id);
            if (index < 0)
                return false;

            m_lstActive.RemoveAt(index);
            m_lstHidden.Add(id);
            m_dicObjects[id].Hide();
            m_dicObjects[id].SetParent(m_transParent);
            return true;
        }

        /// <summary>
        /// Active instances still under the pool parent are destroyed along with the parent object,
        /// as are all hidden ones; only instances moved elsewhere are destroyed one by one.
        /// </summary>
        public bool Dispose()
        {
            int index = 0;
            while (index < m_lstActive.Count)
            {
                uint id = m_lstActive[index];
                if (m_dicObjects[id].CheckParent(m_transParent))
                {
                }
                else
                    m_dicObjects[id].Dispose();
                ++index;
            }
            GameObject.Destroy(m_objParent);
            return true;
        }

        uint m_dwObjectIDCount;
        ushort m_wLoadedObjectCount;
        uint m_dwResourceID;
        ushort m_wPreLoadCount;
        ushort m_wMaxCount;
        ushort m_wMinCount;
        uint m_dwSelfDestructTime;

        GameObject m_objPrefab;
        GameObject m_objParent;
        Transform m_transParent;
        Dictionary<uint, SinlgePoolObject> m_dicObjects;
        List<uint> m_lstActive;
        List<uint> m_lstHidden;

        List<int> removeIndex = new List<int>();
    }
}
