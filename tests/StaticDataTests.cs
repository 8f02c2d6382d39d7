using ARunGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARunGame.Tests
{
    public class StaticDataTests
    {
        [Fact]
        public void A_table_text_fills_its_rows_column_by_column()
        {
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
        }
    }
}
