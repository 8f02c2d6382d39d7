/*
 * Exercises the player's progress from a new save through the PlayerManager calls the UI makes:
 * characters, equipment, badges, shop purchases and packages, achievements, daily tasks, sign-in,
 * music and display quality. The constructor resets the game, seeds Unity's random generator with
 * 7 so random picks repeat from run to run, and starts the game. Each test asserts gold and
 * diamond totals worked out from the starting 10000 gold and ends by requiring Game.Problems to be
 * empty. Game.Restart reloads from the saved file, which is how the tests check what persists.
 */
using System;
using System.Linq;
using System.Reflection;
using ARunGame;
using U3DTools.Assets;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    // The player's progress through the calls that the UI's Lua makes, from a new save.
    public class ProgressTests
    {
        public ProgressTests()
        {
            Game.Reset();
            UnityEngine.Random.InitState(7);
            Game.Start();
        }

        static PlayerManager Player { get { return PlayerManager.instance; } }

        /// <summary>
        /// Builds a shop element of the given type, data and price, with its other constructor
        /// arguments set to 0 and 1.
        /// </summary>
        static ShopElement Sell(eShopElementType type, uint data, eShopPriceType priceType, uint price)
        {
            return new ShopElement(0, 0, 0, 0, type, data, 1, priceType, price);
        }

        /// <summary>
        /// Writes a private instance field by reflection, so a test can move stored dates and
        /// counters back to fake a new day. GetField returns null for a wrong name, and the
        /// SetValue call then throws.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        // Plays story scene 1001001 from the main scene without a touch, to its win.
        static void PassFirstScene()
        {
            // Waits up to 60 * 60 frames for the win dialog, then steps one more frame before
            // returning.
            MainScene.instance.StartSceneGameRun(1001001);
            Assert.True(PlayerLoop.RunUntil(() => Game.Shown("NormalWin"), 60 * 60));
            PlayerLoop.Step();
        }

        [Fact]
        public void Characters_are_bought_levelled_and_dressed_and_a_run_adds_up_their_attributes()
        {
            // A second purchase of the same character is refused.
            Assert.True(Player.BuyCharacter(4001002));
            Assert.False(Player.BuyCharacter(4001002));

            // Level 2 costs 500 of the starting 10000 gold, which leaves 9500; the home screen
            // logs the new gold.
            Assert.True(Player.CharacterLevelUp(4001001));
            Assert.Equal(9500u, Player.Gold);
            Assert.Contains("[Log] Home: gold 9500", Game.Lines);
            // level 3 costs 1000 gold, or 10 diamonds
            Assert.False(Player.CharacterLevelUpByDiamond(4001001));
            Player.DiamondChange(10);
            Assert.True(Player.CharacterLevelUpByDiamond(4001001));
            Assert.Equal(0u, Player.Diamond);
            Assert.Contains("[Log] Home: diamonds 0", Game.Lines);
            Assert.Equal(3, Player.GetCharacter(4001001).Level);
            Assert.False(Player.CharacterLevelUp(4001001));
            // Taking away all 9500 leaves no gold, so the bought character can't level up and
            // stays at level 1.
            Player.GoldChange(9500, false);
            Assert.False(Player.CharacterLevelUp(4001002));
            Assert.Equal(1, Player.GetCharacter(4001002).Level);

            Player.ProcessShopElement(new ShopPackageElement(eShopElementType.eShopElementType_Equip, 5001002, 1));
            Assert.True(Player.CharacterWearEquip(4001001, 5001002));
            Assert.True(Player.CharacterUnwearEquip(4001001));
            Assert.False(Player.CharacterUnwearEquip(4001001));
            Assert.True(Player.CharacterWearEquip(4001001, 5001002));
            // A badge has to be owned before it can be worn. Once 8001002 is on 4001001, putting
            // it on 4001002 is refused.
            Assert.False(Player.CharacterWearBadge(4001001, 8001001, 0));
            Player.BuyBadge(8001001);
            Player.BuyBadge(8001002);
            Assert.True(Player.CharacterWearBadge(4001001, 8001001, 0));
            Assert.True(Player.CharacterWearBadge(4001001, 8001002, 1));
            Assert.False(Player.CharacterWearBadge(4001002, 8001002, 1));
            Assert.True(Player.CharacterUnwearBadge(4001001, 1));
            Assert.False(Player.CharacterUnwearBadge(4001001, 1));
            Assert.True(Player.CharacterWearBadge(4001001, 8001002, 1));

            // level 3: energy 5 of 5, clearing gold and score +10%, a revive; the badges: +1 energy, +5% each
            MainScene.instance.StartInfinityGameRun();
            PlayerControl run = GameManager.instance.playerControl;
            Assert.Equal(5u, run.GetEnergy());
            Assert.Equal(6u, run.GetMaxEnergy());
            // Worked values: energy 5 plus one from the badges gives a max of 6. Taking 10000 as
            // the base, a 10% level bonus and two 5% badges give 10000 * 1.15 = 11500.
            Assert.Equal(11500u, run.GetClearingAdditionScore());
            Assert.Equal(11500u, run.GetClearingGold());
            Assert.Equal(1u, run.GetAutoRevive());
            Assert.Equal(5401003u, run.GetEquipModel());
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void Equipment_levels_up_and_composes_from_debris_and_items_keep_their_cap()
        {
            Player.ProcessShopElement(new ShopPackageElement(eShopElementType.eShopElementType_Equip, 5001001, 1));
            // The first equipment level costs 300 gold, leaving 9700. The next level needs
            // diamonds, so it fails until 8 are added.
            Assert.True(Player.EquipLevelUp(5001001));
            Assert.Equal(9700u, Player.Gold);
            Assert.False(Player.EquipLevelUpByDiamond(5001001));
            Player.DiamondChange(8);
            Assert.True(Player.EquipLevelUpByDiamond(5001001));
            Assert.Equal(3, Player.GetPlayerEquip(5001001).Level);
            Assert.False(Player.EquipLevelUp(5001001));

            // 5001003 is made of five 3001001; 5001002 of nothing
            Player.ItemChange(3001001, 4, true);
            // Four pieces are one short of five, so composing fails. The fifth piece lets it
            // succeed and uses every piece, which removes the item ID.
            Assert.False(Player.EquipComposition(5001003));
            Player.ItemChange(3001001, 1, true);
            Assert.True(Player.EquipComposition(5001003));
            Assert.DoesNotContain(3001001u, Player.GetItemIDs());
            // With no pieces left a second composition fails, and 5001002 can't be composed at
            // all.
            Assert.False(Player.EquipComposition(5001003));
            Assert.False(Player.EquipComposition(5001002));

            // 3001002 holds at most 10, on a first gain as on a later one
            Player.ItemChange(3001002, 15, true);
            // The cap of 10 holds for a first gain of 15 and again after dropping to 5 and adding
            // 15. Losing all 10 removes the ID.
            Assert.Equal(10, Player.GetItemCount(3001002));
            Player.ItemChange(3001002, 5, false);
            Player.ItemChange(3001002, 15, true);
            Assert.Equal(10, Player.GetItemCount(3001002));
            Player.ItemChange(3001002, 10, false);
            Assert.DoesNotContain(3001002u, Player.GetItemIDs());
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void The_shop_sells_for_gold_or_diamonds_and_a_package_pays_what_lua_holds()
        {
            // 3000 from 10000 leaves 7000. The badge then fails with no diamonds, and the
            // 8000-gold item fails without taking gold or giving the item.
            Assert.True(Player.ShopElement(Sell(eShopElementType.eShopElementType_Character, 4001003, eShopPriceType.eShopPriceType_Gold, 3000)));
            Assert.Equal(7000u, Player.Gold);
            Assert.True(Player.CheckCharacter(4001003));
            Assert.False(Player.ShopElement(Sell(eShopElementType.eShopElementType_Badge, 8001001, eShopPriceType.eShopPriceType_Diamond, 5)));
            Assert.False(Player.ShopElement(Sell(eShopElementType.eShopElementType_Item, 3001001, eShopPriceType.eShopPriceType_Gold, 8000)));
            Assert.Equal(7000u, Player.Gold);
            Assert.Equal(0, Player.GetItemCount(3001001));

            // package 1: 1000 gold and 5 diamonds
            Assert.True(Player.ShopElement(Sell(eShopElementType.eShopElementType_Package, 1, eShopPriceType.eShopPriceType_Gold, 500)));
            // Worked total: 7000 - 500 + 1000 = 7500.
            Assert.Equal(7500u, Player.Gold);
            Assert.Equal(5u, Player.Diamond);
            Assert.True(Player.ShopElement(Sell(eShopElementType.eShopElementType_Badge, 8001001, eShopPriceType.eShopPriceType_Diamond, 5)));
            Assert.True(Player.CheckBadge(8001001));
            Assert.Equal(0u, Player.Diamond);
            // Package 9 takes its 500 gold but pays none back, so gold drops to 7000.
            Assert.True(Player.ShopElement(Sell(eShopElementType.eShopElementType_Package, 9, eShopPriceType.eShopPriceType_Gold, 500)));
            Assert.Equal(7000u, Player.Gold);
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void Achievements_count_level_ups_and_passes_pay_and_move_their_chain_on()
        {
            Achievement achievements = Player.PlayerAchievement;
            // An achievement that is not complete pays nothing.
            Assert.False(achievements.GetReward(1101001));

            Player.CharacterLevelUp(4001001);
            // One level-up completes 1106001. Claiming it pays 100 gold and removes it, and the
            // next in its chain, 1106002, starts with progress 1 but can't be claimed yet.
            Assert.Equal(eTaskState.eTaskState_Complete, achievements.GetAchievement(1106001).TaskState);
            Assert.True(achievements.GetReward(1106001));
            Assert.Equal(9500u + 100, Player.Gold);
            Assert.Null(achievements.GetAchievement(1106001));
            Assert.Equal(1u, achievements.GetAchievement(1106002).Progress);
            Assert.False(achievements.GetReward(1106002));

            PassFirstScene();
            Assert.Equal(eTaskState.eTaskState_Complete, achievements.GetAchievement(1101001).TaskState);
            uint diamonds = Player.Diamond;
            // Claiming 1101001 moves its chain on to 1101002, still in progress. The diamond count
            // read before the claim is unchanged, and the claim is recorded as a completion call.
            Assert.True(achievements.GetReward(1101001));
            Assert.Equal(eTaskState.eTaskState_Progress, achievements.GetAchievement(1101002).TaskState);
            Assert.False(achievements.GetReward(1101002));
            Assert.Equal(diamonds, Player.Diamond);
            Assert.Contains("OnCompleted(Ach_1101001)", GameObject.Find("TalkingDataHelper").GetComponent<TalkingData>().Calls);
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void Daily_tasks_count_a_pass_pay_their_reward_and_change_with_the_day()
        {
            // Picks the one daily task whose ID divided by 1000 is 1204, the task that a scene
            // pass counts.
            DailyTaskState pass = Player.PlayerDailyTask.GetDailyTask(Player.PlayerDailyTask.GetDailyTaskIDs().Single(id => id / 1000 == 1204));
            PassFirstScene();
            Assert.Equal(1u, pass.Progress);
            Assert.Equal(eTaskState.eTaskState_Complete, pass.TaskState);
            uint gold = Player.Gold;
            Assert.True(Player.PlayerDailyTask.GetReward(pass.ID));
            // The reward is 50 gold for each step of RewardID above 200; for example, a RewardID
            // of 203 pays 150.
            Assert.Equal(gold + 50 * (pass.RewardID - 200), Player.Gold);
            Assert.False(Player.PlayerDailyTask.GetReward(pass.ID));

            // the next day brings new tasks; the unfinished ones fail
            Set(Player.PlayerDailyTask, "m_dtRefreshTime", DateTime.Today.AddDays(-1));
            // Moving the refresh time back a day and saving makes the restart see a new day. It
            // brings five tasks at progress 0 and a call recorded with Day change.
            Player.SaveFile();
            Game.Restart();
            Assert.Equal(5, Player.PlayerDailyTask.GetDailyTaskIDs().Length);
            Assert.All(Player.PlayerDailyTask.GetDailyTaskIDs(), id => Assert.Equal(0u, Player.PlayerDailyTask.GetDailyTask(id).Progress));
            Assert.Contains(GameObject.Find("TalkingDataHelper").GetComponent<TalkingData>().Calls, c => c.EndsWith(", Day change)"));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void Sign_in_pays_once_a_day_and_its_counter_moves_on_once_a_day()
        {
            // A new save starts at sign-in count 1. Signing pays 100 gold, for 10100, and works
            // once a day even across a restart.
            Assert.Equal(1, Player.PlayerSigninDay.GetSigninCount());
            Assert.True(Player.PlayerSigninDay.SigninToday());
            Assert.Equal(10100u, Player.Gold);
            Assert.False(Player.PlayerSigninDay.SigninToday());
            Game.Restart();
            Assert.Equal(1, Player.PlayerSigninDay.GetSigninCount());
            Assert.False(Player.PlayerSigninDay.CheckCanSignin());

            // day 8 was signed yesterday: today is day 9, however often the game starts
            Set(Player.PlayerSigninDay, "m_byDay", (byte)8);
            // Faking day 8 as signed yesterday gives count 9. A later restart still gives 9,
            // because the day moves on only once. Signing then pays 900, as day one paid 100.
            Set(Player.PlayerSigninDay, "m_dtLastSignDay", DateTime.Today.AddDays(-1));
            Player.SaveFile();
            Game.Restart();
            Assert.Equal(9, Player.PlayerSigninDay.GetSigninCount());
            Player.SetMusicToggle(true);
            Game.Restart();
            Assert.Equal(9, Player.PlayerSigninDay.GetSigninCount());
            uint gold = Player.Gold;
            Assert.True(Player.PlayerSigninDay.SigninToday());
            Assert.Equal(gold + 900, Player.Gold);
            Assert.Empty(Game.Problems);
        }

        /// <summary>
        /// True only when an object named Sound_ plus the ID exists and its AudioSource is playing.
        /// </summary>
        static bool Playing(uint music)
        {
            GameObject sound = GameObject.Find("Sound_" + music);
            return sound != null && sound.GetComponent<AudioSource>().isPlaying;
        }

        [Fact]
        public void Music_follows_its_setting_and_home_plays_again_after_a_run()
        {
            // Home music plays on a new save, stops when the setting is off, stays off after a
            // restart, and plays again when the setting is turned on.
            Assert.True(Playing(90102));
            Player.SetMusicToggle(false);
            Assert.False(Playing(90102));
            Game.Restart();
            Assert.False(Playing(90102));
            Player.SetMusicToggle(true);
            Assert.True(Playing(90102));

            // During a run the run music takes the place of home music; pausing and then ending
            // the game swaps them back.
            MainScene.instance.StartInfinityGameRun();
            Assert.True(PlayerLoop.RunUntil(() => Game.Shown("IngameUI"), 600));
            Assert.True(Playing(90103));
            Assert.False(Playing(90102));
            GameManager.instance.PauseGame();
            GameManager.instance.OnGameOver();
            Assert.False(Playing(90103));
            Assert.True(Playing(90102));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void The_saved_display_quality_is_in_force_in_both_modes()
        {
            // Asset 82001 resolves to a skybox by the saved quality. After setting Mid, both a
            // plain restart and a restart with true load the Mid material.
            Assert.Equal("Skybox/Day_High", AssetsManager.instance.LoadAsset<Material>(82001).name);
            Player.SetDisplayQuality((int)eDisplayQuality.eDisplayQuality_Mid);
            Game.Restart();
            Assert.Equal("Skybox/Day_Mid", AssetsManager.instance.LoadAsset<Material>(82001).name);
            Game.Restart(true);
            Assert.Equal("Skybox/Day_Mid", AssetsManager.instance.LoadAsset<Material>(82001).name);
            Assert.Empty(Game.Problems);
        }
    }
}
