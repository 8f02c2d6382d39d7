/*
 * Drives the Lua layer after a full game start. Rewards returned by Lua functions are applied to
 * the player, the infinity map is probed for tagged colliders ahead of the runner, and the UI
 * manager's dialog display is checked by the active state and order of the children under UIRoot.
 * The constructor resets and starts the game before each test, because xUnit builds a new instance
 * for every test.
 */
using System.Linq;
using ARunGame;
using U3DTools.UISystem;
using U3DTools.Utility;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    // The Lua layer as the start sets it up.
    public class LuaTests
    {
        public LuaTests()
        {
            Game.Reset();
            Game.Start();
        }

        /// <summary>
        /// Calls a named Lua function through LuaManagerHelper and returns its result uncast; the
        /// callers cast it to GameDrop.
        /// </summary>
        static object Lua(string func, params object[] args) { return LuaManagerHelper.instance.CallLuaFunc(func, args); }

        [Fact]
        public void A_reward_drop_changes_the_players_gold_and_items()
        {
            uint gold = PlayerManager.instance.Gold;
            PlayerManager.instance.ProcessSceneDrop((GameDrop)Lua("AchievementReward", 101u));
            Assert.Equal(gold + 500, PlayerManager.instance.Gold);

            PlayerManager.instance.ProcessSceneDrop((GameDrop)Lua("AchievementReward", 108u));
            Assert.Equal(5, PlayerManager.instance.GetItemCount(3001001));

            // Worked total: the earlier 500 gold plus 40 and 1000 from this drop. It also gives 5
            // diamonds and one more 3001001, which raises the five to six.
            PlayerManager.instance.ProcessSceneDrop((GameDrop)Lua("SceneDrop", 1001001u, 3, true, 40u));
            Assert.Equal(gold + 500 + 40 + 1000, PlayerManager.instance.Gold);
            Assert.Equal(5u, PlayerManager.instance.Diamond);
            Assert.Equal(6, PlayerManager.instance.GetItemCount(3001001));
            Assert.Empty(Game.Problems);
        }

        // What is on the road ahead of the runner, by tag.
        static string[] Ahead(float from, float to)
        {
            // Casts a box 6 wide, 6 high and 0.2 deep from x 10000 at height 1, forward over to
            // minus from metres, on all layers and without triggers. Only solid colliders' tags
            // come back.
            Vector3 start = new Vector3(10000, 1, from);
            return Physics.BoxCastAll(start, new Vector3(3, 3, 0.1f), Vector3.forward, Quaternion.identity, to - from, -1, QueryTriggerInteraction.Ignore)
                .Select(h => h.transform.tag).ToArray();
        }

        [Fact]
        public void The_map_shows_an_object_when_its_show_table_says_so()
        {
            MainScene.instance.StartInfinityGameRun();
            Assert.Contains("Obstacle", Ahead(0, 400));
            Assert.DoesNotContain("TriggerJump", Ahead(0, 400));

            Assert.True(PlayerLoop.RunUntil(() => Ahead(0, 400).Contains("Ring"), 60 * 20));
            // The ring first comes within 400 m ahead when the run distance is between 49 and 51,
            // that is 170 minus about 120.
            Assert.InRange(GameManager.instance.playerControl.GetRunDistance(), 170u - 121, 170u - 119);
            Assert.Empty(Game.Problems);
        }

        static GameObject Dialog(string name)
        {
            Transform root = GameObject.Find("UIRoot").transform;
            return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).gameObject).Single(d => d.name == name);
        }

        [Fact]
        public void Registered_dialogs_show_and_hide_by_the_cover_matrix()
        {
            Assert.True(Dialog("Home").activeSelf);
            Assert.False(Dialog("IngameUI").activeSelf);

            UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_IngameUI);
            Assert.False(Dialog("Home").activeSelf);
            Assert.True(Dialog("IngameUI").activeSelf);

            UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_ResurrectionChoice);
            Assert.True(Dialog("IngameUI").activeSelf);
            Assert.True(Dialog("ResurrectionChoice").activeSelf);
            Transform root = GameObject.Find("UIRoot").transform;
            // The resurrection dialog shown over IngameUI keeps both active, and the covered
            // dialog comes before it among UIRoot's children.
            Assert.Equal("IngameUI", root.GetChild(0).name);
            Assert.Equal("ResurrectionChoice", root.GetChild(1).name);

            // NormalLose hides both dialogs beneath it, as the cover matrix decides.
            UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_NormalLose);
            Assert.False(Dialog("IngameUI").activeSelf);
            Assert.False(Dialog("ResurrectionChoice").activeSelf);
            Assert.Empty(Game.Problems);
        }
    }
}
