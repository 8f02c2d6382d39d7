/*
 * Offers lowercase hex MD5 digests of files and strings, plus byte encryption through an RC4
 * routine keyed with the UTF-8 bytes of a fixed string. RC4 XORs data with a keystream that
 * depends only on the key, so Decrypt is the same operation as Encrypt and reverses it.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using U3DTools.Cryptography;

namespace U3DTools.Cryptography
{
    public class CryptographyManager
    {
        private static CryptographyManager m_instance = null;
        public static CryptographyManager instance {
            get {
                if (m_instance == null)
                    m_instance = new CryptographyManager();
                return m_instance;
            }
        }

        private readonly byte[] m_CryptCode = null;
        private CryptographyManager()
        {
            m_CryptCode = Encoding.UTF8.GetBytes("Game");
        }

        /// <summary>
        /// Hashes the file contents. BitConverter yields text like "AB-CD-…"; removing the dashes
        /// and lowercasing gives 32 hex characters.
        /// </summary>
        public string GetFileMd5(string filePath)
        {
            try
            {
                Debug.AssertFormat(FileSystem.File.instance.CheckLocalFileExists(filePath), "file : {0} not exits", filePath);

                using (MD5 md5 = MD5.Create())
                {
                    using (FileStream fileStream = System.IO.File.OpenRead(filePath))
                    {
                        string outStirng = BitConverter.ToString(md5.ComputeHash(fileStream)).Replace("-", string.Empty).ToLower();
                        fileStream.Close();
                        return outStirng;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Each of the 16 hash bytes becomes two lowercase hex digits via "x2", giving 32
        /// characters in all.
        /// </summary>
        public string GetStringMd5(string input)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < hash.Length; i++)
                        sb.Append(hash[i].ToString("x2"));
                    return sb.ToString().ToLower();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public byte[] Encrypt(byte[] data)
        {
            return RC4.Encrypt(m_CryptCode, data);
        }
        public byte[] Decrypt(byte[] data)
        {
            return RC4.Decrypt(m_CryptCode, data);
        }

    }

    /// <summary>
    /// RC4: key scheduling builds a 256-entry permutation from the key, then each output byte is
    /// the data byte XORed with the next keystream byte. The output has the same length as the
    /// input.
    /// </summary>
    class RC4
    {
        internal static byte[] Encrypt(byte[] pwd, byte[] data)
        {
            Debug.Assert(pwd != null && pwd.Length > 0, "pwd != null && pwd.Length > 0");
            Debug.Assert(data != null && data.Length > 0, "data != null && data.Length > 0");

            int a, i, j, k, t;
            int keyLen = pwd.Length;
            int dataLen = data.Length;
            int[] key = new int[256];
            int[] box = new int[256];
            byte[] cipher = new byte[data.Length];

            for (i = 0; i < 256; i++)
            {
                // Repeats the key bytes cyclically up to 256 entries; with a 4-byte key, its first
                // byte fills positions 0, 4, 8 and so on.
                key[i] = pwd[i % keyLen];
                box[i] = i;
            }

            // Key scheduling swaps permutation entries according to the key, so the permutation
            // depends on every key byte.
            for (j = i = 0; i < 256; i++)
            {
                j = (j + box[i] + key[i]) % 256;
                k = box[i];
                box[i] = box[j];
                box[j] = k;
            }

            // Generation restarts from the freshly scheduled permutation on every call, so the
            // same key always yields the same keystream.
            for (i = j = a = 0; i < dataLen; i++)
            {
                a = (a + 1) % 256;
                j = (j + box[a]) % 256;
                k = box[a];
                box[a] = box[j];
                box[j] = k;
                t = box[(box[a] + box[j]) % 256];
                cipher[i] = (byte)(data[i] ^ t);
            }
            return cipher;

        }

        /// <summary>
        /// XOR is its own inverse, so encrypting again with the same key restores the data.
        /// </summary>
        internal static byte[] Decrypt(byte[] pwd, byte[] data)
        {
            return Encrypt(pwd, data);
        }
    }
}
