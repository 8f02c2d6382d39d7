/*
 * A lazily created singleton unpacks the zip packages in streaming assets once per data version.
 * The constructor loads the persisted version record, or creates and saves a default one.
 * CheckNeedInitData compares the stored version with the newest constant and, if it is older,
 * starts unpacking. StartInitFile and OnLoadPackageComplete then work through the package list in
 * order. The version is saved only after every package has unzipped, and Process reports whether
 * this work is still running.
 */
using System.Collections.Generic;
using U3DTools.FileSystem;
using UnityEngine;

namespace U3DTools.Assets
{
	public class InitializationManager
	{
		static InitializationManager m_instance = null;
		public static InitializationManager instance
		{
			get {
				if (m_instance == null)
					m_instance = new InitializationManager();
				return m_instance;
			}
		}

		readonly string m_szSaveFilePath;
		const uint m_dwNewestVer = 1;

		const string m_szLuaZipPath = "Lua.zip";
		const string m_szTableZipPath = "Table.zip";

		InitializationData m_data;
		bool m_bProcess = false;

		List<string> m_lstNeedInitFiles;

		InitializationManager()
		{
			m_szSaveFilePath = System.IO.Path.Combine(Application.persistentDataPath, "InitializationData");
		    
		    if (!File.instance.CheckLocalFileExists(m_szSaveFilePath))
			{
				m_data = new InitializationData();
				File.instance.SaveLocalFile(m_szSaveFilePath, m_data.GetBytes());
			}
			else
			{
				byte[] b = File.instance.LoadLocalFile(m_szSaveFilePath);
				m_data = new InitializationData(new List<byte>(b));
			}
			
			m_lstNeedInitFiles = new List<string>();
			m_lstNeedInitFiles.Add(m_szLuaZipPath);
			m_lstNeedInitFiles.Add(m_szTableZipPath);
		}

		public bool Process
		{
			get { return m_bProcess; }
		}

		public bool CheckNeedInitData()
		{
			if (m_data.m_dwGameVer < m_dwNewestVer)
			{
				StartInitFile();
				return true;
			}
			else
				return false;
		}

		void StartInitFile()
		{
			m_bProcess = true;
			string szInitPath = System.IO.Path.Combine(Application.streamingAssetsPath, m_lstNeedInitFiles[0]);
			
			// A path with a scheme cannot be read as a local file, so it goes through the
			// asynchronous loader and completes in the callback.
			if (szInitPath.Contains("://"))
			{
				bool bStarted = File.instance.LoadFileAsync(szInitPath, OnLoadPackageComplete);
				Debug.Assert(bStarted, "StartInitFile load file error");
				// If the load never started, the callback is run with null so the failure path
				// clears m_bProcess.
				if (!bStarted)
					OnLoadPackageComplete(null);
			}
			else
				OnLoadPackageComplete(File.instance.LoadLocalFile(szInitPath));
		}
		
		void OnLoadPackageComplete(byte[] fileBytes)
		{
			bool bUnzipped = fileBytes != null && Zip.instance.UnzipBytesData(fileBytes);
			Debug.Assert(bUnzipped, "Unzip failed!!!");
			// After a failure the failed package stays at the head of the list, so a later call
			// starts again from that package.
			if (!bUnzipped)
			{
				//不保存版本, 下次启动时重新解压
				m_bProcess = false;
				return;
			}
			
			// Removing the head makes the next StartInitFile pick the following package.
			m_lstNeedInitFiles.RemoveAt(0);
			if (m_lstNeedInitFiles.Count > 0)
			{
				StartInitFile();
			}
			else
			{
				m_data.m_dwGameVer = m_dwNewestVer;
				File.instance.SaveLocalFile(m_szSaveFilePath, m_data.GetBytes());
				m_bProcess = false;
			}
		}
	}
}
