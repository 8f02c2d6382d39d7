using System.Linq;
using ARunGame;
using U3DTools.UISystem;
using U3DTools.Utility;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class LuaTests
    {
        Transform m_uiRoot;

        public LuaTests()
        {
            Game.Reset();
            m_uiRoot = new GameObject("UIRoot").transform;
            StaticDataManager.instance.Init();
            LuaManager.instance.Init();
        }

        static object Lua(string func, params object[] args) { return LuaManagerHelper.instance.CallLuaFunc(func, args); }

        [Fact]
        public void A_reward_drop_changes_the_players_gold_and_items()
        {
            PlayerManager.instance.ProcessSceneDrop((GameDrop)Lua("AchievementReward", 101u));
            Assert.Equal(500u, PlayerManager.instance.Gold);

            PlayerManager.instance.ProcessSceneDrop((GameDrop)Lua("AchievementReward", 108u));
            Assert.Equal(5, PlayerManager.instance.GetItemCount(3001001));

            PlayerManager.instance.ProcessSceneDrop((GameDrop)Lua("SceneDrop", 1001001u, 3, true, 40u));
            Assert.Equal(500u + 40 + 1000, PlayerManager.instance.Gold);
            Assert.Equal(5u, PlayerManager.instance.Diamond);
            Assert.Equal(6, PlayerManager.instance.GetItemCount(3001001));
            Assert.Empty(Game.Problems);
        }

        GameObject Dialog(string name) { return Enumerable.Range(0, m_uiRoot.childCount).Select(i => m_uiRoot.GetChild(i).gameObject).Single(d => d.name == name); }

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
            Assert.Equal("IngameUI", m_uiRoot.GetChild(0).name);
            Assert.Equal("ResurrectionChoice", m_uiRoot.GetChild(1).name);

            UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_NormalLose);
            Assert.False(Dialog("IngameUI").activeSelf);
            Assert.False(Dialog("ResurrectionChoice").activeSelf);
            Assert.Empty(Game.Problems);
        }
    }
}
