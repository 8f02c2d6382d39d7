/*
 * Checks that LoggerManager filters what reaches Unity's log handler by level, turns failed
 * Debug.Assert calls into error lines, and passes exception messages to its OnExceptionOut event.
 * Each test resets the game and swaps a recording handler in for Debug.logger's. It then logs, and
 * compares the captured text with the expected lines in call order.
 */
using System;
using System.Collections.Generic;
using U3DTools.LoggerSystem;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// Records each formatted log as its LogType name, a space and the text, so the assertions
        /// can compare plain strings in the order they arrived.
        /// </summary>
        class Screen : ILogHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) { Lines.Add(logType + " " + string.Format(format, args)); }
            public void LogException(Exception exception, UnityEngine.Object context) { Lines.Add("Exception " + exception.Message); }
        }

        [Fact]
        public void The_logger_shows_logs_by_level_and_reports_assertions_and_exceptions()
        {
            Game.Reset();
            Screen screen = new Screen();
            Debug.logger.logHandler = screen;
            List<string> outs = new List<string>();
            LoggerManager.instance.OnExceptionOut += outs.Add;
            // Init with a level succeeds the first time and a second Init returns false. At the
            // error level the plain Debug.Log below is dropped, while errors, assertions and
            // exceptions get through.
            Assert.True(LoggerManager.instance.Init((int)LogLevel.LogLevel_Error));
            Assert.False(LoggerManager.instance.Init());

            Debug.Log("a log");
            Debug.LogErrorFormat("an error {0}", 1);
            Debug.Assert(false, "a broken rule");
            Debug.Assert(false, "another");
            Debug.LogException(new InvalidOperationException("a throw"));

            Assert.Equal(new[] { "Error an error 1", "Error Assert : a broken rule", "Error Assert : another", "Exception a throw" }, screen.Lines);
            Assert.Equal(new[] { "a throw" }, outs);
        }

        [Fact]
        public void The_lowest_level_shows_nothing()
        {
            Game.Reset();
            Screen screen = new Screen();
            Debug.logger.logHandler = screen;
            // At the Non level neither the error nor the plain log reaches the handler.
            LoggerManager.instance.Init((int)LogLevel.LogLevel_Non);
            Debug.LogErrorFormat("an error");
            Debug.Log("a log");
            Assert.Empty(screen.Lines);
        }
    }
}
