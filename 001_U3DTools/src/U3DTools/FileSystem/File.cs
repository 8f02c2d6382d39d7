/*
 * Wraps local file exists, save, load and delete calls, logging any exception and returning false
 * or null instead. It also loads one file at a time asynchronously through WWW, polled each frame
 * by SupportBehaviour's update delegate. LoadFileAsync refuses a new request while one is pending.
 * OnLoading passes the bytes, or null on error, to the stored callback once the request completes.
 */
using System;
using System.IO;
using UnityEngine;
using U3DTools.Utility;

namespace U3DTools.FileSystem
{
    public class File
    {
        public delegate void LoadFileAsyncCallback(byte[] bytes);

        private static File m_instance = null;
        public static File instance { get {
            if (m_instance == null)
                m_instance = new File();
            return m_instance;
        } }
        
        private WWW m_AsyncLoadWWW = null;
        private LoadFileAsyncCallback m_loadCallback = null;
        private File() { }

        public bool CheckLocalFileExists(string filePath)
        {
            try
            {
                return System.IO.File.Exists(filePath);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
                return false;
            }
        }

        public bool SaveLocalFile(string filePath, byte[] data)
        {
            try
            {
                System.IO.File.WriteAllBytes(filePath, data);
                return true;
            }
            catch(Exception ex)
            {
                Debug.Log(string.Format("Get error when save file '{0}' with error : {1}", filePath, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Returns null on any failure. AssetBundleManager.OnFileLoaded receives that null as it
        /// is.
        /// </summary>
        public byte[] LoadLocalFile(string filePath)
        {
            try
            {
                return System.IO.File.ReadAllBytes(filePath);
            }
            catch(Exception ex)
            {
                Debug.Log(string.Format("Get error when load file '{0}' with error : {1}", filePath, ex.Message));
                return null;
            }
        }
        public void DeleteLocalFile(string filePath)
        {
            try
            {
                System.IO.File.Delete(filePath);
            }
            catch (Exception ex)
            {
                Debug.Log(string.Format("Get error when delete file '{0}' with error : {1}", filePath, ex.Message));
            }
        }

        /// <summary>
        /// Returns false without starting anything when a request is already pending; the stored
        /// callback is replaced only when a request starts.
        /// </summary>
        public bool LoadFileAsync(string filePath, LoadFileAsyncCallback callback)
        {
            if (m_AsyncLoadWWW != null)
                return false;

            m_loadCallback = callback;
            m_AsyncLoadWWW = new WWW(filePath);
            SupportBehaviour.instance.m_deleOnUpdate += OnLoading;
            return true;
        }

        /// <summary>
        /// The request is disposed and its field cleared before the callback runs, so the callback
        /// can start another LoadFileAsync.
        /// </summary>
        private void OnLoading()
        {
            if (!m_AsyncLoadWWW.isDone)
                return;

            SupportBehaviour.instance.m_deleOnUpdate -= OnLoading;
            Debug.AssertFormat(string.IsNullOrEmpty(m_AsyncLoadWWW.error), "OnLoading error : {0}", m_AsyncLoadWWW.error);

            byte[] bytesData = string.IsNullOrEmpty(m_AsyncLoadWWW.error) ? m_AsyncLoadWWW.bytes : null;
            m_AsyncLoadWWW.Dispose();
            m_AsyncLoadWWW = null;

            if(m_loadCallback != null)
            {
                m_loadCallback(bytesData);
            }
        }
    }
}
