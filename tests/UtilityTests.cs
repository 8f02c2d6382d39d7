using System;
using System.IO;
using System.Text;
using U3DTools.Cryptography;
using U3DTools.EasingSystem;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class UtilityTests
    {
        public UtilityTests() { Game.Reset(); }

        [Fact]
        public void Md5_of_a_string_and_a_file_and_rc4_both_ways()
        {
            Assert.Equal("587308ed699f1f7dda0db311cde72101", CryptographyManager.instance.GetStringMd5("ARunGame"));
            string path = Path.Combine(Application.persistentDataPath, "md5.txt");
            File.WriteAllText(path, "ARunGame");
            Assert.Equal("587308ed699f1f7dda0db311cde72101", CryptographyManager.instance.GetFileMd5(path));

            byte[] cipher = CryptographyManager.instance.Encrypt(Encoding.UTF8.GetBytes("ARunGame"));
            Assert.Equal("8770b39d23319a92", BitConverter.ToString(cipher).Replace("-", "").ToLower());
            Assert.Equal("ARunGame", Encoding.UTF8.GetString(CryptographyManager.instance.Decrypt(cipher)));
        }

        [Fact]
        public void Easing_curves_move_by_their_change_within_their_duration()
        {
            Assert.Equal(4.5f, new Linear(2, 10, 4).GetValue(1));
            Assert.Equal(12f, new Linear(2, 10, 4).GetValue(9));
            Assert.Equal(2f, new Linear(2, 10, 4).GetValue(-1));
            Assert.Equal(2.5f, new QuadraticEasingIn(0, 10, 2).GetValue(1));
            Assert.Equal(7.5f, new QuadraticEasingOut(0, 10, 2).GetValue(1));
            Assert.Equal(1.25f, new QuadraticEasingInOut(0, 10, 2).GetValue(0.5f));
            Assert.Equal(5f, new QuadraticEasingInOut(0, 10, 2).GetValue(1));
            Assert.Equal(8.75f, new QuadraticEasingInOut(0, 10, 2).GetValue(1.5f));
        }
    }
}
