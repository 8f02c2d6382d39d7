/*
 * Checks the loading of tab-separated tables. One test parses inline text. Another runs the same
 * lookups on the shipped tables, loaded once directly and once in release mode from files unpacked
 * under the persistent data path. The last checks that the saved display quality picks which
 * resource name an ID resolves to.
 */
using System.IO;
using System.Linq;
using ARunGame;
using U3DTools.Assets;
using U3DTools.Utility;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARunGame.Tests
{
    public class StaticDataTests
    {
        public StaticDataTests() { Game.Reset(); }

        [Fact]
        public void A_table_text_fills_its_rows_column_by_column()
        {
            // The // line is a header and the bare \n line is skipped. The enum column accepts
            // either a member name or a number, so the 2 in row 2 reads as Scene_Star, and the
            // signed column keeps -3.
            AchievementsData data = new AchievementsData(
                "//ID\tName\tDescription\tCondition\tParam\tRequire\tPrevious\tReward\r\n" +
                "\n" +
                "1\t11\t12\teAchievementCondition_MonsterKill\t-3\t500\t0\t7\r\n" +
                "2\t21\t22\t2\t0\t10\t1\t8\r\n");

            SingleAchievementData first = data.GetValue(1);
            Assert.Equal(11u, first.Name);
            Assert.Equal(eAchievementCondition.eAchievementCondition_MonsterKill, first.AchievementCondition);
            Assert.Equal(-3, first.ConditionParam);
            Assert.Equal(500u, first.RequireNum);
            Assert.Equal(7u, first.RewardID);
            Assert.Equal(eAchievementCondition.eAchievementCondition_Scene_Star, data.GetValue(2).AchievementCondition);
            Assert.Equal(1u, data.GetValue(2).PreviousID);

            // a blank line of a CRLF file is no row, and empty last columns stay columns
            LanguagesData language = new LanguagesData("1\t2\thello\t\r\n\r\n");
            Assert.Equal("hello", language.GetString(1));
            // The default language reads "hello" from the third column. Language 1 reads the empty
            // fourth column, which has to survive splitting for this lookup to return "" rather
            // than fail.
            language.SetLanguage(1);
            Assert.Equal("", language.GetString(1));
        }

        /// <summary>
        /// Both load paths are judged by these same expected values, which ends with the check that
        /// nothing was logged to Game.Problems.
        /// </summary>
        static void AssertLookups(StaticDataManager data)
        {
            Assert.Equal(2, data.levelExpData.GetLevel(4001001, 1));
            Assert.Equal(1000u, data.levelExpData.GetLevelUpRequireGold(4001001, 3));
            uint next;
            Assert.True(data.achievementsData.GetNextAchievementID(1101001, out next));
            Assert.Equal(1101002u, next);
            // 1101002 has no follow-up achievement, so the call returns false.
            Assert.False(data.achievementsData.GetNextAchievementID(1101002, out next));
            var daily = data.dailyTasksData.GetDailyTaskIDs();
            // Five daily task IDs come back, and each one comes from a different group.
            Assert.Equal(5, daily.Select(id => data.dailyTasksData.GetValue(id).Group).Distinct().Count());
            Assert.Equal(5, daily.Count);
            // The lists are sorted before comparing, so the test does not depend on the order in
            // which the buildings are returned.
            Assert.Equal(new uint[] { 8101001, 8101002 }, data.midBuildingData.GetLeftBuildings().OrderBy(i => i));
            Assert.Equal(new uint[] { 8101003, 8101004 }, data.midBuildingData.GetRightBuildings().OrderBy(i => i));
            Assert.Equal(83102u, data.gridStylesData.GetResourceIDByType(1, 2));
            Assert.Equal(83101u, data.gridStylesData.GetResourceIDByType(1, 1));
            Assert.Equal(new uint[] { 4101001, 4101002, 4101003 }, data.GetAssetDependent(5501001).OrderBy(i => i));
            Assert.Equal(4101001u, data.charactersData.GetValue(4001001).Model);
            Assert.Equal(13, data.gridSets[3000003].GetIDs().Length);
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void The_shipped_tables_load_and_answer_lookups()
        {
            Assert.True(StaticDataManager.instance.Init());
            AssertLookups(StaticDataManager.instance);
        }

        [Fact]
        public void Release_mode_loads_the_same_tables_from_the_unzipped_files()
        {
            // Switching to release mode must succeed, leave no initialization in process, and have
            // unpacked Resources.txt under the persistent path before Init reads the tables.
            Assert.True(AssetsManager.instance.SetAsReleaseMode());
            Assert.False(InitializationManager.instance.Process);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Table", "Resources.txt")));

            Assert.True(StaticDataManager.instance.Init());
            AssertLookups(StaticDataManager.instance);
        }

        [Fact]
        public void The_saved_display_quality_picks_the_resource_column()
        {
            StaticDataManager.instance.Init();
            // With no quality saved, 82001 resolves to the Low name. Saving High or Mid switches
            // which name the same ID gives.
            Assert.Equal("Skybox/Day_Low", StaticDataHelp.instance.ID2Name(82001));

            PlayerManager.instance.SetDisplayQuality((int)eDisplayQuality.eDisplayQuality_High);
            Assert.Equal("Skybox/Day_High", StaticDataHelp.instance.ID2Name(82001));
            PlayerManager.instance.SetDisplayQuality((int)eDisplayQuality.eDisplayQuality_Mid);
            Assert.Equal("Skybox/Day_Mid", StaticDataHelp.instance.ID2Name(82001));
        }
    }
}
