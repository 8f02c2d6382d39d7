using System.IO;
using System.IO.Compression;
using System.Reflection;
using U3DTools.Assets;
using U3DTools.FileSystem;
using UnityEngine;
using Xunit;
using File = U3DTools.FileSystem.File;

namespace ARunGame.Tests
{
    public class FileTests
    {
        public FileTests() { Game.Reset(); }

        [Fact]
        public void Files_are_saved_loaded_loaded_by_www_and_deleted()
        {
            string path = Path.Combine(Application.persistentDataPath, "data.bin");
            byte[] data = { 1, 2, 3 };
            Assert.False(File.instance.CheckLocalFileExists(path));
            Assert.Null(File.instance.LoadLocalFile(path));

            File.instance.SaveLocalFile(path, data);
            Assert.True(File.instance.CheckLocalFileExists(path));
            Assert.Equal(data, File.instance.LoadLocalFile(path));

            byte[] loaded = null;
            Assert.True(File.instance.LoadFileAsync("file://" + path, b => loaded = b));
            // A second load of the same path while the first is pending is refused.
            Assert.False(File.instance.LoadFileAsync("file://" + path, b => { }));
            // The bytes arrive on the next frame, never inside the LoadFileAsync call.
            PlayerLoop.Step();
            Assert.Equal(data, loaded);

            File.instance.DeleteLocalFile(path);
            Assert.False(File.instance.CheckLocalFileExists(path));
        }

        /// <summary>
        /// Each entry holds its own name as text, so a test can tell which entry landed where.
        /// </summary>
        static byte[] ZipOf(params string[] names)
        {
            using (MemoryStream mem = new MemoryStream())
            {
                // leaveOpen keeps mem usable, and the archive writes its directory only when it is
                // disposed, so ToArray must come after this using.
                using (ZipArchive zip = new ZipArchive(mem, ZipArchiveMode.Create, true))
                    foreach (string name in names)
                        using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open()))
                            w.Write(name);
                return mem.ToArray();
            }
        }

        [Fact]
        public void Zip_unpacks_into_persistent_data_leaving_out_mac_and_meta_files()
        {
            Assert.True(Zip.instance.UnzipBytesData(ZipOf("Dir/a.txt", "__MACOSX/b.txt", "c.meta")));
            Assert.Equal("Dir/a.txt", System.IO.File.ReadAllText(Path.Combine(Application.persistentDataPath, "Dir", "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "__MACOSX")));
            Assert.False(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "c.meta")));

            string zipFile = Path.Combine(Application.persistentDataPath, "d.zip");
            System.IO.File.WriteAllBytes(zipFile, ZipOf("d.txt"));
            Assert.True(Zip.instance.UnzipFileAtPath(zipFile));
            Assert.True(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "d.txt")));

            // Bytes that are not a zip give false rather than throwing.
            Assert.False(Zip.instance.UnzipBytesData(new byte[] { 1, 2, 3, 4 }));
            // an entry that climbs out of the folder is refused
            string outside = Path.GetFileName(Application.persistentDataPath) + ".txt";
            Assert.False(Zip.instance.UnzipBytesData(ZipOf("../" + outside)));
            Assert.False(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "..", outside)));
        }

        [Fact]
        public void The_scripts_and_tables_are_unpacked_once_per_version()
        {
            // Setting this field back to null makes the next instance act as a fresh start of the
            // game.
            FieldInfo instance = typeof(InitializationManager).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic);
            // a package that is missing, or that cannot be unpacked beside one that can, leaves the version unsaved
            string streaming = Application.streamingAssetsPath;
            // With StreamingAssets pointed at the empty persistent folder, no package is found at
            // first.
            Application.streamingAssetsPath = Application.persistentDataPath;
            Assert.True(InitializationManager.instance.CheckNeedInitData());
            Assert.False(InitializationManager.instance.Process);
            System.IO.File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Lua.zip"), new byte[] { 1, 2, 3, 4 });
            // Here Lua.zip is broken and Table.zip is sound.
            System.IO.File.Copy(Path.Combine(streaming, "Table.zip"), Path.Combine(Application.persistentDataPath, "Table.zip"));
            Assert.True(InitializationManager.instance.CheckNeedInitData());
            Assert.False(InitializationManager.instance.Process);
            Application.streamingAssetsPath = streaming;
            instance.SetValue(null, null);

            // With the real packages the data is unpacked and the version is saved.
            Assert.True(InitializationManager.instance.CheckNeedInitData());
            Assert.False(InitializationManager.instance.Process);
            Assert.True(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "Lua", "Main.txt")));

            // a later start of the game reads the version it saved
            instance.SetValue(null, null);
            Assert.False(InitializationManager.instance.CheckNeedInitData());
        }
    }
}
