/*
 * Round-trips the save sections DailyTask, Signin and PlayerGuide through their byte forms, plus
 * CustomConvert's fixed-width strings. It checks that reading consumes its input and that writing
 * reproduces it.
 */
using System;
using System.Collections.Generic;
using ARunGame;
using U3DTools.Assets;
using Xunit;

namespace ARunGame.Tests
{
    public class PlayerSaveTests
    {
        [Fact]
        public void Daily_tasks_and_sign_in_read_back_what_they_wrote()
        {
            List<byte> saved = new List<byte>(BitConverter.GetBytes(new DateTime(2026, 12, 1).Ticks));
            saved.AddRange(BitConverter.GetBytes(0));
            DailyTask daily = new DailyTask();
            daily.Init(new List<byte>(saved));
            Assert.Equal(saved.ToArray(), daily.GetBytes());

            Signin signin = new Signin();
            signin.InitData();
            List<byte> bytes = new List<byte>(signin.GetBytes());
            // A fresh sign-in writes ten bytes as one, eight and one. Reading removes them all
            // from the list it is given.
            Assert.Equal(1 + 8 + 1, bytes.Count);
            Signin read = new Signin();
            read.Init(bytes);
            Assert.Empty(bytes);
            Assert.Equal(signin.GetBytes(), read.GetBytes());
            Assert.Equal(1, read.GetSigninCount());
            Assert.True(read.CheckCanSignin());

            // a save from before a guide was added has not shown it
            PlayerGuide guide = new PlayerGuide();
            // Only a four-byte zero is given, so a guide state missing from an older save reads as
            // not shown.
            guide.Init(new List<byte>(BitConverter.GetBytes(0)));
            Assert.False(guide.CheckGuideState(eGameGuideEntrance.eGameGuideEntrance_FirstEnterGame));
            // a string shorter than its field reads back as written
            Assert.Equal("abc", CustomConvert.GetString(new List<byte>(CustomConvert.GetBytes("abc", 8)), 8));
        }
    }
}
