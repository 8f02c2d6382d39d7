/*
 * Keeps a cache of loaded AssetBundles keyed by numeric id and loads queued bundles one at a time.
 * CacheAsset queues an id after any of its direct dependencies that are not yet loaded or queued.
 * StartLoading then works from the head of that queue: LoadSingleFile finds the file, OnFileLoaded
 * starts building the bundle in memory, and OnLoadAssetBundleUpdate polls each frame through
 * SupportBehaviour until the bundle is ready, then moves to the next id or runs the stored
 * callback. Removal takes two steps: RemoveCachedAsset marks bundles that no unmarked loaded
 * bundle still depends on, and StartRemoveAssets unloads everything marked.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using U3DTools.Utility;

namespace U3DTools.Assets
{
    class AssetBundleManager
    {
        private static AssetBundleManager m_instance = null;
        public static AssetBundleManager instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new AssetBundleManager();
                return m_instance;
            }
        }

        /// <summary>
        /// Loaded bundles by id. An id is added only when its bundle has finished loading.
        /// </summary>
        private Dictionary<uint, AssetBundle> m_dicLoadedAssets = null;
        /// <summary>
        /// Ids waiting to load, in order. Index 0 is the one loading now, so dependencies queued
        /// ahead of an id are loaded before it.
        /// </summary>
        private List<uint> m_lstLoadingList = null;
        /// <summary>
        /// Ids marked for unloading by RemoveCachedAsset; StartRemoveAssets unloads them and
        /// empties the list.
        /// </summary>
        private List<uint> m_lstRemoveList = null;
        /// <summary>
        /// Set by StartLoading and cleared when the queue drains; while it is set, StartLoading
        /// refuses to start again.
        /// </summary>
        private bool m_bLoading = false;

        private AssetBundleCreateRequest m_abCreateRequest = null;
        private Action m_LoadCompleteCallback = null;

        private AssetBundleManager()
        {
            m_dicLoadedAssets = new Dictionary<uint, AssetBundle>();
            m_lstLoadingList = new List<uint>();
            m_lstRemoveList = new List<uint>();
        }

        /// <summary>
        /// AssetsManager use this
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool CheckIsAssetLoaded(uint id)
        {
            return m_dicLoadedAssets.ContainsKey(id);
        }
        /// <summary>
        /// Loads, as T, the first name returned by GetAllAssetNames, so each bundle is expected to
        /// hold one main asset. Returns null when the id has not been cached.
        /// </summary>
        public T GetAsset<T>(uint id) where T:UnityEngine.Object
        {
            if(!CheckIsAssetLoaded(id))
            {
                Debug.Log(string.Format("Not cached for asset : {0}", id));
                return null;
            }

            string[] abList = m_dicLoadedAssets[id].GetAllAssetNames();
            Debug.AssertFormat(abList.Length > 0, "No asset in bundle : {0}", id);
                
            return m_dicLoadedAssets[id].LoadAsset<T>(abList[0]); 
        }


        /// <summary>
        /// Developer use this
        /// </summary>
        public bool CacheAsset(uint id)
        {
            return GetNeedLoadAssets(id);
        }

        /// <summary>
        /// Returns false only while a load is running. With an empty queue the callback runs at
        /// once; otherwise the callback is stored and the head file starts loading. Completion is
        /// only ever reported from the per-frame poll, so setting the flag after LoadSingleFile is
        /// still in time.
        /// </summary>
        public bool StartLoading(Action callback)
        {
            if (m_bLoading)
                return false;

            Debug.Assert(callback != null, "m_LoadCompleteCallback == null");
            //全部已缓存, 直接完成
            if (m_lstLoadingList.Count == 0)
            {
                if (callback != null)
                    callback();
                return true;
            }

            m_LoadCompleteCallback = callback;
            LoadSingleFile();
            m_bLoading = true;
            return true;
        }

        private void LoadSingleFile()
        {
            Debug.Assert(m_lstLoadingList.Count > 0, "Nothing to load!");

            // The copy under persistentDataPath is preferred; the streamingAssetsPath copy is used
            // only when no persistent copy exists.
            string name = StaticDataHelp.instance.ID2Name(m_lstLoadingList[0]);
            string assetFilePath = Path.Combine(Application.persistentDataPath, name);
            if (!FileSystem.File.instance.CheckLocalFileExists(assetFilePath))
                assetFilePath = Path.Combine(Application.streamingAssetsPath, name);

            // A path with a URL scheme, which streamingAssetsPath can be on some platforms, is
            // fetched asynchronously through File.LoadFileAsync. A plain path is read
            // synchronously.
            if (assetFilePath.Contains("://"))
                FileSystem.File.instance.LoadFileAsync(assetFilePath, OnFileLoaded);
            else 
                OnFileLoaded(FileSystem.File.instance.LoadLocalFile(assetFilePath));
        }

        /// <summary>
        /// Receives the raw file bytes from either read path, starts asynchronous bundle creation
        /// and hooks the per-frame poll.
        /// </summary>
        private void OnFileLoaded(byte[] fileBytes)
        {
            Debug.Assert(fileBytes != null, "fileBytes == null");
             
            m_abCreateRequest = AssetBundle.LoadFromMemoryAsync(fileBytes);
            SupportBehaviour.instance.m_deleOnUpdate += OnLoadAssetBundleUpdate;
        }

        /// <summary>
        /// Returns quietly until the request is done. It unhooks itself before LoadSingleFile can
        /// hook it again through OnFileLoaded; otherwise it would run twice per frame.
        /// </summary>
        private void OnLoadAssetBundleUpdate()
        {
            if (m_abCreateRequest == null)
                return;

            if (!m_abCreateRequest.isDone)
                return;

            SupportBehaviour.instance.m_deleOnUpdate -= OnLoadAssetBundleUpdate;

            // Dictionary.Add throws on a duplicate key. GetNeedLoadAssets never queues an id that
            // is already loaded.
            m_dicLoadedAssets.Add(m_lstLoadingList[0], m_abCreateRequest.assetBundle);
            m_abCreateRequest = null;

            m_lstLoadingList.RemoveAt(0);

            if (m_lstLoadingList.Count == 0)
            {
                m_bLoading = false;
                if (m_LoadCompleteCallback != null)
                    m_LoadCompleteCallback();
            }
            else
            {
                LoadSingleFile();
            }
        }

        

        /// <summary>
        /// Get need load assetbunld from cached bundle and current loading bundle
        /// </summary>
        /// <param name="id">need load asset id</param>
        /// <returns>false means something got error</returns>
        private bool GetNeedLoadAssets(uint id)
        {
            if (m_dicLoadedAssets.ContainsKey(id))
                return true;
            
            if (m_lstLoadingList.Contains(id))
                return true;

            // Only direct dependencies from static data are queued here, each ahead of the id. For
            // example, if id 7 depends on 3 and 5 and bundle 3 is already loaded, the queue gains
            // 5 and then 7. Every path returns true.
            uint[] dependency = StaticDataHelp.instance.GetDependency(id);
            for (int i = 0; i < dependency.Length; i++)
            {
                //Dependency bundles alreay loaded
                if (m_dicLoadedAssets.ContainsKey(dependency[i]))
                    continue;
                //Dependency bundles alreay in list
                if(m_lstLoadingList.Contains(dependency[i]))
                    continue;

                m_lstLoadingList.Add(dependency[i]);
            }
            m_lstLoadingList.Add(id);
            return true;
        }





        /// <summary>
        /// Returns false only when the id is not loaded. The id is marked only if no unmarked
        /// loaded bundle depends on it, and each dependency is then checked the same way. The
        /// method returns true even when the id itself could not be marked. For example, if A
        /// depends on B and A is B's only dependent, removing A marks A and then B, because A is
        /// already marked. A dependency that is not loaded throws.
        /// </summary>
        public bool RemoveCachedAsset(uint id)
        {
            if (!m_dicLoadedAssets.ContainsKey(id))
                return false;

            if (m_lstRemoveList.Contains(id))
                return true;

            if (CheckSingleAssetCanRemove(id)) 
                m_lstRemoveList.Add(id);

            uint[] dependency = StaticDataHelp.instance.GetDependency(id);
            for (int i = 0; i < dependency.Length; i++)
            {
                if (!m_dicLoadedAssets.ContainsKey(dependency[i]))
                    throw new Exception("!m_dicLoadedAssets.ContainsKey(data.m_arrDependencies[i]");
                if (m_lstRemoveList.Contains(dependency[i]))
                    continue;
                if (CheckSingleAssetCanRemove(dependency[i]))
                    m_lstRemoveList.Add(dependency[i]);
            }
            return true;
        }

        /// <summary>
        /// A bundle may be removed when each of its dependents is either not loaded or already
        /// marked.
        /// </summary>
        private bool CheckSingleAssetCanRemove(uint id)
        {
            uint[] dependent = StaticDataHelp.instance.GetDependent(id);
            for (int i = 0; i < dependent.Length; i++)
            {
                if (m_dicLoadedAssets.ContainsKey(dependent[i]) && !m_lstRemoveList.Contains(dependent[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Start when game scene not loading or other system io not using
        /// </summary>
        /// <returns></returns>
        public bool StartRemoveAssets()
        {
            // Returns false when nothing is marked. Unload(true) also destroys objects already
            // loaded from each bundle. Resources.UnloadUnusedAssets then frees whatever is left
            // unreferenced.
            if (m_lstRemoveList.Count == 0)
                return false;

            for (int i = 0; i < m_lstRemoveList.Count; i++)
            {
                if (!m_dicLoadedAssets.ContainsKey(m_lstRemoveList[i]))
                    throw new Exception("Get some error here!");

                m_dicLoadedAssets[m_lstRemoveList[i]].Unload(true);
                m_dicLoadedAssets.Remove(m_lstRemoveList[i]);
            }
            m_lstRemoveList.Clear();
            Resources.UnloadUnusedAssets();
            return true;
        }


    }
}
