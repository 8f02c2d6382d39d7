/*
 * Extracts zip archives, given as a file path or as bytes, into Application.persistentDataPath
 * using SharpZipLib's ZipInputStream. Both entry points share UnzipWithStream. It skips "__MACOSX"
 * and ".meta" entries, rejects any entry whose resolved path falls outside the folder, creates
 * directories, and overwrites existing files. Errors during extraction are logged and reported as
 * false; an OpenRead failure in UnzipFileAtPath is not caught.
 */
using System;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

namespace U3DTools.FileSystem
{
    public class Zip
    {
        private static Zip m_instance = null;
        public static Zip instance { get {
            if (m_instance == null)
                m_instance = new Zip();
            return m_instance;
        } }

        private Zip() { }

        public bool UnzipFileAtPath(string filePath)
        {
            using (FileStream file = System.IO.File.OpenRead(filePath))
            {
                return UnzipWithStream(file);
            }
        }
        public bool UnzipBytesData(byte[] bytes)
        {
            using (MemoryStream memStream = new MemoryStream(bytes))
            {
                return UnzipWithStream(memStream);
            }
        }

        private bool UnzipWithStream(Stream stream)
        {
            try
            {
                using (ZipInputStream zipStream = new ZipInputStream(stream))
                {
                    ZipEntry theEntry;
                    while ((theEntry = zipStream.GetNextEntry()) != null)
                    {
                        if (theEntry.Name.StartsWith("__MACOSX"))
                        {
                            continue;
                        }
                        if(theEntry.Name.EndsWith(".meta"))
                        {
                            continue;
                        }
                        // Resolves the combined path and requires it to begin with the root
                        // followed by a separator, which rejects names such as "../x". The
                        // IOException is caught below and ends extraction with false; files
                        // already written stay in place.
                        if (!Path.GetFullPath(string.Format("{0}/{1}", Application.persistentDataPath, theEntry.Name)).StartsWith(Path.GetFullPath(Application.persistentDataPath) + Path.DirectorySeparatorChar))
                        {
                            throw new IOException(string.Format("Entry outside of persistent data path : {0}", theEntry.Name));
                        }

                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);

                        // A directory entry such as "a/b/" has an empty file name and only creates
                        // its folder. A file entry creates its parent folder before the file is
                        // written.
                        if (directoryName.Length > 0)
                        {
                            Directory.CreateDirectory(string.Format("{0}/{1}", Application.persistentDataPath, directoryName));
                        }

                        if (fileName != String.Empty)
                        {
                            string fullPath = string.Format("{0}/{1}", Application.persistentDataPath, theEntry.Name);
                            // Any existing file at this path is replaced by the entry's contents.
                            if (System.IO.File.Exists(fullPath))
                                System.IO.File.Delete(fullPath);
                            
                            using (FileStream fileStream = System.IO.File.Create(fullPath))
                            {
                                // Copies in 2 KB chunks. Read returns 0 at the end of the current
                                // entry, not at the end of the archive.
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = zipStream.Read(data, 0, data.Length);

                                    if (size > 0)
                                    {
                                        fileStream.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.Log(string.Format("Get some error when unzip file : {0}", ex.Message));
                return false;
            }

            return true;
        }
    }
}
