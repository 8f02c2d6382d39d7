using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ARunGame.Tests
{
    // The game keeps its state in singletons: each test starts from an empty scene, no instances and a
    // fresh persistentDataPath.
    static class Game
    {
        // Asserts, errors and exceptions that the game logged since the last reset.
        public static readonly List<string> Problems = new List<string>();
        // Every line that the game logged since the last reset.
        public static readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Collects every line and console-prints it; Problems gets only the kinds the tests treat
        /// as failures.
        /// </summary>
        class Recorder : ILogHandler
        {
            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
            {
                string line = string.Format("[{0}] {1}", logType, string.Format(format, args));
                Lines.Add(line);
                // Error, Assert and Exception count as problems; Log and Warning do not.
                if (logType != LogType.Log && logType != LogType.Warning)
                    Problems.Add(line);
                Console.WriteLine(line);
            }

            /// <summary>
            /// Exceptions go only into Problems, not into Lines or the console.
            /// </summary>
            public void LogException(Exception exception, UnityEngine.Object context) { Problems.Add(exception.ToString()); }
        }

        public static void Reset()
        {
            PlayerLoop.Reset();
            Problems.Clear();
            Lines.Clear();
            Debug.logger.logHandler = new Recorder();
            // Nulls every writable static field whose type is its own class, which clears the
            // singletons so that the next .instance builds anew. readonly and const fields cannot
            // be set and are skipped.
            foreach (Type t in typeof(GameManager).Assembly.GetTypes())
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                    if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral)
                        f.SetValue(null, null);
            // A new folder on every reset, so no test sees another test's files.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ARunGameTests", Guid.NewGuid().ToString("N"));
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        }

        // What the example does: the main scene's objects, the start on a game object, the frames until Home.
        public static void Start(bool release = false)
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scene/Main"));
            new GameObject("GameStart").AddComponent<GameStart>().ReleaseMode = release;
            PlayerLoop.Step();
            PlayerLoop.RunUntil(() => Shown("Home"), 600);
        }

        public static bool Shown(string dialog) { return GameObject.Find(dialog) != null; }

        // A second start on the same save, as when the player starts the game again.
        public static void Restart(bool release = false)
        {
            PlayerLoop.Step();
            string persistent = Application.persistentDataPath;
            Reset();
            // The save folder is kept across Reset, so the second start reads what the first one
            // wrote.
            Application.persistentDataPath = persistent;
            Start(release);
        }
    }
}
