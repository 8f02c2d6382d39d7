/*
 * Single entry point for loading text and assets. It reads from Resources by default and switches
 * to files and the AssetBundle cache once SetAsReleaseMode is called. Caching and bundle loading
 * are passed on to AssetBundleManager, so in release mode LoadAsset expects the id to have gone
 * through CacheAsset and StartCacheAsset first. In release mode, text is read from
 * persistentDataPath with ".txt" appended to the name.
 */
using System;
using UnityEngine;
using U3DTools.FileSystem;
using U3DTools.Utility;
using System.Text;
using System.IO;

namespace U3DTools.Assets
{
    public class AssetsManager
    {
        private static AssetsManager m_instance = null;
        public static AssetsManager instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new AssetsManager();
                return m_instance;
            }
        }

        /// <summary>
        /// Starts as true; only SetAsReleaseMode changes it, and only to false.
        /// </summary>
        private bool m_bLoadFromResource = true;

        private AssetsManager() { }

        /// <summary>
        /// Asserts if it is called a second time. Returns whatever
        /// InitializationManager.CheckNeedInitData reports.
        /// </summary>
        public bool SetAsReleaseMode()
        {
            Debug.Assert(m_bLoadFromResource, "already call SetAsReleaseMode");
            m_bLoadFromResource = false;

            //Just ready update initializationdata file
            return InitializationManager.instance.CheckNeedInitData();
        }

        public bool CacheAsset(uint id)
        {
            return AssetBundleManager.instance.CacheAsset(id);
        }

        public bool StartCacheAsset(Action callback)
        {
            return AssetBundleManager.instance.StartLoading(callback);
        }

        /// <summary>
        /// ignore Version, load file for current game version
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public byte[] LoadFileBytes(string name)
        {
            // For example, "config" is read from persistentDataPath/config.txt.
            name = string.Format("{0}.txt", name);
            string filePath = Path.Combine(Application.persistentDataPath, name);
            return U3DTools.FileSystem.File.instance.LoadLocalFile(filePath);
        }

        /// <summary>
        /// In Resources mode the name is passed as given. In release mode the file bytes are
        /// decoded as UTF-8.
        /// </summary>
        public string LoadFileText(string name)
        {
            if(m_bLoadFromResource)
                return Resources.Load<TextAsset>(name).text;
            return Encoding.UTF8.GetString(LoadFileBytes(name));
        }

        public T LoadAsset<T>(uint id) where T : UnityEngine.Object
        {
            if (m_bLoadFromResource)
            {
                string name = StaticDataHelp.instance.ID2Name(id);
                T obj = Resources.Load<T>(name);
                Debug.AssertFormat(obj != null, "No such resource, id : {0}, name : {1}", id, name);
                return obj;
            }
            else
            {
                Debug.AssertFormat(AssetBundleManager.instance.CheckIsAssetLoaded(id), "resource id : {0} not loaded!", id);

                T obj = AssetBundleManager.instance.GetAsset<T>(id);
                Debug.AssertFormat(obj != null, "Load assetbundle get some error here, id : {0}", id);
                return obj;
            }
        }

        /// <summary>
        /// Sprites are looked up in a sheet whose id is the sprite id rounded down to a multiple of
        /// 1000, then matched by a sprite name equal to the full id. For example, id 12345 loads
        /// sheet 12000 and returns the sprite named "12345". A missing sprite throws, and release
        /// mode throws unconditionally.
        /// </summary>
        public Sprite LoadPackedSprite(uint id)
        {
            string strID = id.ToString();
            if (m_bLoadFromResource)
            {
                string name = StaticDataHelp.instance.ID2Name((id / 1000) * 1000);
                Sprite[] sprites = Resources.LoadAll<Sprite>(name);

                for (int i = 0; i < sprites.Length; i++)
                {
                    if (sprites[i].name == strID)
                        return sprites[i];
                }
                throw new Exception(string.Format("Cant find id : {0}", id));
            }
            else
            {
                throw new Exception("nonsupport!");
            }
        }
    }
}
