/*
 * Checks the utility helpers. The MD5 of a string must equal that of a file holding the same text,
 * and encryption must round-trip. Easing curves must clamp to their start and end and hit the
 * expected midpoints. A two-point Bezier line must stay between its points and end on the last
 * one.
 */
using System;
using System.IO;
using System.Text;
using ARunGame.CurveSystem;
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
            // The string and file digests are expected to be equal, because WriteAllText stores
            // the same text as UTF-8 without a byte order mark.
            Assert.Equal("587308ed699f1f7dda0db311cde72101", CryptographyManager.instance.GetStringMd5("ARunGame"));
            string path = Path.Combine(Application.persistentDataPath, "md5.txt");
            File.WriteAllText(path, "ARunGame");
            Assert.Equal("587308ed699f1f7dda0db311cde72101", CryptographyManager.instance.GetFileMd5(path));

            // Decrypt applied to the ciphertext must give back the original bytes.
            byte[] cipher = CryptographyManager.instance.Encrypt(Encoding.UTF8.GetBytes("ARunGame"));
            Assert.Equal("8770b39d23319a92", BitConverter.ToString(cipher).Replace("-", "").ToLower());
            Assert.Equal("ARunGame", Encoding.UTF8.GetString(CryptographyManager.instance.Decrypt(cipher)));
        }

        [Fact]
        public void Easing_curves_go_from_their_start_to_their_end_within_their_duration()
        {
            // Linear(2, 10, 4) moves from 2 to 10 over 4, so at 1 it gives 2 + 8·1/4 = 4. Times
            // past 4 clamp to 10, and times below 0 clamp to 2.
            Assert.Equal(4f, new Linear(2, 10, 4).GetValue(1));
            Assert.Equal(10f, new Linear(2, 10, 4).GetValue(9));
            Assert.Equal(2f, new Linear(2, 10, 4).GetValue(-1));
            Assert.Equal(10f, new QuadraticEasingIn(2, 10, 2).GetValue(2));
            Assert.Equal(10f, new QuadraticEasingOut(2, 10, 2).GetValue(2));
            Assert.Equal(10f, new QuadraticEasingInOut(2, 10, 2).GetValue(2));
            // Half time with a change of 10 gives 10·(1/2)² = 2.5 for the in curve and 10·(1 −
            // (1/2)²) = 7.5 for the out curve. The in-out curve gives each half 5: 5·0.5² = 1.25
            // at 0.5, 5 at 1, and 5 + 5·0.75 = 8.75 at 1.5.
            Assert.Equal(2.5f, new QuadraticEasingIn(0, 10, 2).GetValue(1));
            Assert.Equal(7.5f, new QuadraticEasingOut(0, 10, 2).GetValue(1));
            Assert.Equal(1.25f, new QuadraticEasingInOut(0, 10, 2).GetValue(0.5f));
            Assert.Equal(5f, new QuadraticEasingInOut(0, 10, 2).GetValue(1));
            Assert.Equal(8.75f, new QuadraticEasingInOut(0, 10, 2).GetValue(1.5f));
        }

        [Fact]
        public void A_bezier_line_bends_by_the_handles_beside_its_points()
        {
            // Puts two control points on the z axis at 10 and 20. Every computed curve point must
            // lie between them, and the last one must land exactly on the second.
            BezierLine line = new GameObject("Line").AddComponent<BezierLine>();
            line.AddCtrlPoint();
            line.m_lstCtrlPoints[0].position = new Vector3(0, 0, 10);
            line.AddCtrlPoint();
            line.m_lstCtrlPoints[1].position = new Vector3(0, 0, 20);
            line.CalculateCurveLine();
            Assert.All(line.m_lstCurvePoints, p => Assert.InRange(p.position.z, 10f, 20f));
            Assert.Equal(new Vector3(0, 0, 20), line.m_lstCurvePoints[line.m_lstCurvePoints.Count - 1].position);
        }
    }
}
