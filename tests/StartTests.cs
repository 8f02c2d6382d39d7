/*
 * Drives the whole game start. The first test boots through Game.Start and checks the main scene,
 * which characters are locked, the save file and the analytics start call. It then buys and
 * selects another character, quits, and starts again on the same persistent data path to see the
 * selection and unlock read back from the save. The second test builds the scene from the Main
 * prefab and a GameStart component in release mode, then steps the player loop until the Home
 * object appears.
 */
using System.IO;
using System.Linq;
using ARunGame;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class StartTests
    {
        public StartTests() { Game.Reset(); }

        /// <summary>
        /// A character counts as locked when the first entity model of its helper is inactive.
        /// </summary>
        static bool Locked(uint id)
        {
            return !MainScene.instance.GetCharGameObjectControl().GetCharHelper(id).EntityModels[0].activeSelf;
        }

        [Fact]
        public void The_start_reaches_the_main_scene_and_a_second_start_reads_the_save_back()
        {
            Game.Start();
            PlayerLoop.Step();

            Assert.NotNull(GameObject.Find("Home"));
            Assert.Equal(4001001u, PlayerManager.instance.SelectedChatacter);
            Assert.False(Locked(4001001));
            Assert.True(Locked(4001002));
            Assert.True(Locked(4001003));
            Assert.Equal("Position2", MainScene.instance.GetCharGameObjectControl().GetCharObject(4001001).transform.parent.name);
            string save = Path.Combine(Application.persistentDataPath, "GameData");
            Assert.True(File.Exists(save));
            Assert.Contains("OnStart(ARunGame, Default)", GameObject.Find("TalkingDataHelper").GetComponent<TalkingData>().Calls);

            PlayerManager.instance.BuyCharacter(4001003);
            PlayerManager.instance.SetSelectedCharacter(4001003);
            PlayerLoop.Step();
            // Quitting must leave OnEnd() as the last recorded analytics call.
            PlayerLoop.Quit();
            Assert.Equal("OnEnd()", GameObject.Find("TalkingDataHelper").GetComponent<TalkingData>().Calls.Last());
            Assert.Empty(Game.Problems);

            // The path is kept across Game.Reset and put back, so that the second start reads the
            // save written by the first run.
            string persistent = Application.persistentDataPath;
            Game.Reset();
            Application.persistentDataPath = persistent;
            Game.Start();
            Assert.Equal(4001003u, PlayerManager.instance.SelectedChatacter);
            Assert.False(Locked(4001003));
            Assert.True(Locked(4001002));
            Assert.Empty(Game.Problems);
        }
    

        [Fact]
        public void A_release_mode_start_loads_the_tables_scripts_and_assets_from_streaming_assets()
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scene/Main"));
            new GameObject("GameStart").AddComponent<GameStart>().ReleaseMode = true;

            // Allows up to 600 frames; RunUntil must report that Home appeared within them.
            Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("Home") != null, 600));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Lua", "Main.txt")));
            Assert.NotNull(MainScene.instance.GetCharGameObjectControl().GetCharObject(4001001));
            Assert.Empty(Game.Problems);
        }
    }
}
