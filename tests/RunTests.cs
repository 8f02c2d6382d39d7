/*
 * Plays whole runs as a player would. Each run is started from the main scene, stepped frame by
 * frame through PlayerLoop, and steered by setting InputManager's axis, jump and attack inputs
 * before frames. The constructor resets the game, seeds Unity's random generator with 7 so random
 * choices repeat, and starts the game. RunUntil stops on its condition, or when the runner is
 * gone, the in-game UI is hidden or the resurrection dialog shows. The tests then read
 * PlayerControl's counters, the logged lines and the shown dialogs, and each ends by requiring
 * Game.Problems to be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ARunGame;
using U3DTools.UISystem;
using UnityEngine;
using Xunit;
using State = ARunGame.PlayerCharacterControl.eCharacterControlState;

namespace ARunGame.Tests
{
    // Runs as the player plays them: started from the main scene, steered through InputManager.
    public class RunTests
    {
        public RunTests()
        {
            Game.Reset();
            UnityEngine.Random.InitState(7);
            Game.Start();
        }

        /// <summary>
        /// Read again on each use, so it follows GameManager's current PlayerControl and is null
        /// when there is none; RunUntil and Ran both check for that.
        /// </summary>
        static PlayerControl Runner { get { return GameManager.instance.playerControl; } }

        // Starts a run from the main scene; scene 0 is the infinity run.
        static void StartRun(uint scene)
        {
            if (scene == 0)
                MainScene.instance.StartInfinityGameRun();
            else
                MainScene.instance.StartSceneGameRun(scene);
            // Waits up to 600 frames for the in-game UI, so steering starts only once the run is
            // on screen.
            Assert.True(PlayerLoop.RunUntil(() => Game.Shown("IngameUI"), 600));
        }

        // Plays frame by frame until the condition holds or the run stops (its end, or a dialog over it);
        // before each frame input gets the distance run.
        static bool RunUntil(Func<bool> condition, Action<uint> input = null)
        {
            PlayerLoop.RunUntil(() =>
            {
                // Returning true on any stop keeps a run that has died or is covered by a dialog
                // from using up the 9000-frame limit; the caller learns from the condition whether
                // it was met.
                if (condition() || Runner == null || !Game.Shown("IngameUI") || Game.Shown("ResurrectionChoice"))
                    return true;
                if (input != null)
                    input(Runner.GetRunDistance());
                return false;
            }, 60 * 150);
            // The condition is evaluated again after the loop, so the result is false when the run
            // stopped for another reason or the frame limit ran out.
            return condition();
        }

        static bool Ran(uint distance) { return Runner != null && Runner.GetRunDistance() >= distance; }

        // Input that holds the axis to one side between two distances.
        static void Steer(uint distance, uint from, uint to, float axis)
        {
            // Outside [from, to) the axis goes back to 0, so one call per frame both starts and
            // ends the hold; for example, Steer(52, 40, 52, 1) sets 0.
            InputManager.instance.SetXAxis(distance >= from && distance < to ? axis : 0);
        }

        [Fact]
        public void An_infinity_run_scores_by_the_rules_revives_once_and_keeps_its_result()
        {
            StartRun(0);
            Assert.True(RunUntil(() => Ran(40)));
            // At 40 m the running score equals the metres run.
            Assert.Equal(Runner.GetRunDistance(), Runner.GetRunningScore());

            Assert.True(RunUntil(() => Ran(60)));
            // Without steering, the runner takes one injury before 60 m, and the in-game UI logs
            // energy 2.
            Assert.Equal(2u, Runner.GetEnergy());
            Assert.Equal(1u, Runner.GetInjuryCount());
            Assert.Contains("[Log] IngameUI: energy 2", Game.Lines);

            Assert.True(RunUntil(() => Game.Shown("ResurrectionChoice")));
            Assert.Equal(0u, Runner.GetEnergy());
            // Buying a life and rolling the UI back refills energy to its max and puts the runner
            // into the revive flight on the next frame.
            GameManager.instance.BuyLife();
            UIManager.instance.UIRollback();
            PlayerLoop.Step();
            Assert.Equal(Runner.GetMaxEnergy(), Runner.GetEnergy());
            Assert.Equal(State.eCharacterControlState_ReviveFly, Runner.CharacterControl.GetState());

            Assert.True(RunUntil(() => Ran(700)));
            uint score = Runner.GetRunningScore(), distance = Runner.GetRunDistance();
            Assert.Contains(string.Format("[Log] IngameUI: score {0}", score), Game.Lines);
            GameManager.instance.PauseGame();
            // After game over the result window shows the score, gold of score / 20, a best and
            // the distance; for example, a score of 1000 pays 50 over the starting 10000.
            GameManager.instance.OnGameOver();
            PlayerLoop.Step();

            Assert.True(Game.Shown("ResultWindow"));
            Assert.Contains(string.Format("[Log] ResultWindow: score {0}, gold {1}, best true, distance {2} m", score, score / 20, distance), Game.Lines);
            Assert.Equal(10000 + score / 20, PlayerManager.instance.Gold);
            // A restart reloads the save, and the high score and gold are still there.
            Game.Restart();
            Assert.Equal(score, PlayerManager.instance.HighScore);
            Assert.Equal(10000 + score / 20, PlayerManager.instance.Gold);
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void An_infinity_run_builds_again_the_only_mid_building_of_each_side()
        {
            // Replaces the mid-building table with one tab-separated row for each side, so every
            // pick for a side has a single entry to choose.
            typeof(StaticDataManager).GetProperty("midBuildingData").SetValue(StaticDataManager.instance, new MidBuildingData(
                "8101001\t81001\t1\t50\teMidBuildingType_Left\n8101003\t81003\t1\t50\teMidBuildingType_Right\n"));
            // on its own thread, so that a pick that never ends fails the test
            Assert.True(Task.Run(() => { StartRun(0); Assert.True(RunUntil(() => Ran(100))); }).Wait(TimeSpan.FromSeconds(60)));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void A_paused_run_stands_still_until_it_is_resumed()
        {
            // The private run clock is read by reflection to show that pausing stops it as well.
            FieldInfo runTime = typeof(GameManager).GetField("m_fRunTime", BindingFlags.Instance | BindingFlags.NonPublic);
            StartRun(0);
            Assert.True(RunUntil(() => Ran(20)));
            GameManager.instance.PauseGame();
            uint distance = Runner.GetRunDistance(), score = Runner.GetRunningScore();
            object time = runTime.GetValue(GameManager.instance);
            // The condition is never met, so the loop runs to its 60-frame limit while the game is
            // paused.
            PlayerLoop.RunUntil(() => false, 60);
            Assert.Equal(distance, Runner.GetRunDistance());
            Assert.Equal(score, Runner.GetRunningScore());
            Assert.Equal(time, runTime.GetValue(GameManager.instance));

            GameManager.instance.ResumeGame();
            // After resuming, the runner gets 5 m past the distance where it paused.
            Assert.True(RunUntil(() => Ran(distance + 5)));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void The_guides_show_once_on_a_new_save_and_at_their_metres_of_the_first_scene()
        {
            // A new save logs guide 1 at start, but the first-enter guide state is set only once
            // the first scene starts.
            Assert.Contains(Game.Lines, l => l.StartsWith("[Log] Guide 1:"));
            Assert.False(PlayerManager.instance.pGuide.CheckGuideState(eGameGuideEntrance.eGameGuideEntrance_FirstEnterGame));
            int selected = MainScene.instance.GetSelectedIndex();
            MainSceneTouchEvent touch = GameObject.Find("MainSceneTouchEvent").GetComponent<MainSceneTouchEvent>();
            // A swipe of 100 turns the carousel away from the selected runner; swiping back by
            // -100 returns to one that can start.
            touch.OnSwipe(100f);
            PlayerLoop.RunUntil(() => false, 60);
            Assert.NotEqual(selected, MainScene.instance.GetSelectedIndex());
            touch.OnSwipe(-100f);
            PlayerLoop.RunUntil(() => false, 60);
            Assert.True(MainScene.instance.CheckCanStart());

            StartRun(1001001);
            Assert.True(PlayerManager.instance.pGuide.CheckGuideState(eGameGuideEntrance.eGameGuideEntrance_FirstEnterGame));
            Assert.True(RunUntil(() => Ran(60)));
            // Guide 2 shows once by 60 m and guide 3 not yet; by the win each has shown exactly
            // once.
            Assert.Single(Game.Lines, l => l.StartsWith("[Log] Guide 2:"));
            Assert.DoesNotContain(Game.Lines, l => l.StartsWith("[Log] Guide 3:"));
            Assert.True(RunUntil(() => Game.Shown("NormalWin")));
            Assert.Single(Game.Lines, l => l.StartsWith("[Log] Guide 2:"));
            Assert.Single(Game.Lines, l => l.StartsWith("[Log] Guide 3:"));

            Game.Restart();
            // After a restart no guide line is logged again.
            Assert.DoesNotContain(Game.Lines, l => l.StartsWith("[Log] Guide"));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void A_story_scene_is_won_by_its_stars_and_the_next_is_lost_to_its_boss()
        {
            StartRun(1001001);
            uint gold = 0;
            Assert.True(RunUntil(() => Game.Shown("NormalWin"), d => gold = Runner.GetTotalGainedGold()));
            // Stars count the gold thresholds of 10, 20 and 30 that were reached. For example, 25
            // gold gives two stars, which matches TwoStars and unlocks the next scene.
            int stars = new[] { 10, 20, 30 }.Count(p => gold >= p);
            Assert.Equal(2, stars);
            Assert.Equal(eSceneType.eSceneType_TwoStars, PlayerManager.instance.GetSceneState(1001001));
            Assert.Equal(eSceneType.eSceneType_Unlocked, PlayerManager.instance.GetSceneState(1001002));
            Assert.Equal(1, PlayerManager.instance.GetItemCount(3001001));

            // past the energy item, so the boss's bullet takes the last energy
            UIManager.instance.ShowDialog(6);
            StartRun(1001002);
            uint energyAtWarning = 0;
            Assert.True(RunUntil(() => Game.Shown("NormalLose"), d =>
            {
                // Holds right from 55 to 80 m. Energy is sampled each frame until the boss warning
                // is logged, so the value from the last frame before it is kept.
                Steer(d, 55, 80, 1);
                if (!Game.Lines.Contains("[Log] Boss ahead!"))
                    energyAtWarning = Runner.GetEnergy();
            }));
            // The runner still had energy at the warning, and after the loss the scene stays only
            // unlocked.
            Assert.True(energyAtWarning > 0);
            Assert.Equal(eSceneType.eSceneType_Unlocked, PlayerManager.instance.GetSceneState(1001002));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void The_runner_jumps_keeps_to_the_track_takes_the_pad_ring_and_rush_then_runs_on_the_wall()
        {
            HashSet<State> states = new HashSet<State>();
            float edge = 0;
            StartRun(1001001);
            Assert.True(RunUntil(() => Ran(100), d =>
            {
                Steer(d, 40, 52, 1);
                // Keeps the largest offset right of the track centre at x 10000. It must reach the
                // side limit without passing it, between 4.5 and 5.
                edge = Math.Max(edge, Runner.GetPlayerPos().x - 10000);
                // From 52 m the right hold has ended, and this second call overrides the zero with
                // a left hold up to 64 m.
                if (d >= 52)
                    Steer(d, 52, 64, -1);
            }));
            Assert.InRange(edge, 4.5f, 5f);
            Assert.Equal(3u, Runner.GetEnergy());

            InputManager.instance.OnJumpClick();
            // Collects each frame's control state up to the win. The states must include jump,
            // landing, pad jump, ring and rush, and never a revive.
            Assert.True(RunUntil(() => Game.Shown("NormalWin"), d => states.Add(Runner.CharacterControl.GetState())));
            Assert.Subset(states, new HashSet<State> { State.eCharacterControlState_Jump, State.eCharacterControlState_TouchDown,
                State.eCharacterControlState_TriggerJump, State.eCharacterControlState_Ring, State.eCharacterControlState_RushRun });
            Assert.DoesNotContain(State.eCharacterControlState_ReviveFly, states);

            // the pad's jump, held into a flight that meets the wall
            states.Clear();
            UIManager.instance.ShowDialog(6);
            StartRun(1001001);
            Assert.True(RunUntil(() => Ran(230), d =>
            {
                // Jump is held from 145 to 170 m and clicked at 152 to 154 m while right is held
                // from 150 to 165 m. The pad's jump becomes a flight that reaches the wall, giving
                // the wall states and the logged +2.
                InputManager.instance.SetJumpBtn(d >= 145 && d < 170);
                Steer(d, 150, 165, 1);
                if (d >= 152 && d < 154)
                    InputManager.instance.OnJumpClick();
                states.Add(Runner.CharacterControl.GetState());
            }));
            Assert.Subset(states, new HashSet<State> { State.eCharacterControlState_Fly, State.eCharacterControlState_WallUp,
                State.eCharacterControlState_WallRun, State.eCharacterControlState_WallDown });
            Assert.DoesNotContain(State.eCharacterControlState_ReviveFly, states);
            Assert.Contains("[Log] Right wall +2", Game.Lines);

            // a second start of the input neither speeds it up nor, after its dispose, leaves it without buttons
            InputManager.instance.Init();
            InputManager.instance.SetXAxis(1);
            PlayerLoop.Step(0.1f);
            Assert.Equal(0.5f, InputManager.instance.GetXAxis(), 3);
            InputManager.instance.Dispose();
            PlayerLoop.Step();
            InputManager.instance.Init();
            Assert.True(Game.Shown("InputModule_Btn(Clone)"));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void Bullets_break_an_obstacle_once_kill_a_breakable_and_the_boss_that_summons()
        {
            // at level 2 a throw takes 150 HP, 300 when it is critical
            PlayerManager.instance.CharacterLevelUp(4001001);
            // Clicks attack every frame. By 80 m one obstacle is broken once, with a single +20;
            // by 300 m one monster is killed, with +50.
            Action<uint> attack = d => InputManager.instance.OnAttackClick();
            StartRun(1001001);
            Assert.True(RunUntil(() => Ran(80), attack));
            Assert.Equal(1u, Runner.GetObsKillCount());
            Assert.Single(Game.Lines, l => l.StartsWith("[Log] +20 at"));
            Assert.True(RunUntil(() => Ran(300), attack));
            Assert.Equal(1u, Runner.GetMonsterKillCount());
            Assert.Contains(Game.Lines, l => l.StartsWith("[Log] +50 at"));
            Assert.True(RunUntil(() => Game.Shown("NormalWin"), attack));

            UIManager.instance.ShowDialog(6);
            StartRun(1001002);
            List<float> hp = new List<float>();
            bool summoned = false;
            Assert.True(RunUntil(() => Game.Shown("NormalWin"), d =>
            {
                attack(d);
                // Asks the current scene map for the attack target at the runner's distance and
                // keeps it only when it is a GridBoss.
                GridBoss boss = GameManager.instance.mapManager.GetCurrentSceneMap().GetAttackTarget(Runner.CharacterControl.RunDistance, Runner.GetPlayerTrans()) as GridBoss;
                if (boss == null)
                    return;
                // HP percent is added only when it changes, so the list traces the boss's health
                // from full to below half.
                if (hp.Count == 0 || hp.Last() != boss.GetMonsterControl().GetHPPercent())
                    hp.Add(boss.GetMonsterControl().GetHPPercent());
                // The compound OR keeps the flag true once any frame has seen the summon state.
                summoned |= boss.GetMonsterControl().GetCurrentState() == MonsterControl.eMonsterControlState.eMonsterControlState_Summon;
            }));
            Assert.Contains("[Log] Boss ahead!", Game.Lines);
            Assert.Equal(1f, hp.First());
            Assert.True(hp.Last() < 0.5f);
            Assert.True(summoned);
            Assert.Contains(Game.Lines, l => l.StartsWith("[Log] +200 at"));
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void Double_gold_makes_the_small_golds_big_until_it_ends()
        {
            StartRun(0);
            Assert.True(RunUntil(() => Ran(240)));
            // With no steering, the gold comes only from what lies on the runner's path: 25 by 240
            // m, then 25 more by 345 m while doubled.
            Assert.Equal(5 * 5u, Runner.GetTotalGainedGold());
            Assert.True(RunUntil(() => Ran(345)));
            Assert.Equal(4 * 5 + 5 + 25u, Runner.GetTotalGainedGold());
            // the golds of the portal's track came while it lasted and are small again
            Assert.True(RunUntil(() => Ran(470)));
            // After the doubling ends, the four golds met since add 1 each, so the total is 54.
            Assert.Equal(50 + 4 * 1u, Runner.GetTotalGainedGold());
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void A_swipe_turns_the_carousel_to_a_locked_runner_that_starts_once_bought()
        {
            int selected = MainScene.instance.GetSelectedIndex();
            // A swipe turns the carousel to another runner, which is locked, and logs the start
            // and stop of the turn.
            GameObject.Find("MainSceneTouchEvent").GetComponent<MainSceneTouchEvent>().OnSwipe(100f);
            PlayerLoop.RunUntil(() => false, 60);
            Assert.NotEqual(selected, MainScene.instance.GetSelectedIndex());
            Assert.Contains("[Log] Home: the carousel turns", Game.Lines);
            Assert.Contains("[Log] Home: the carousel stops", Game.Lines);
            Assert.False(MainScene.instance.CheckCanStart());

            Assert.True(PlayerManager.instance.BuyCharacter(4001002));
            // UnLockCharacter with a null callback plays the unlock. After 90 frames the first
            // entity model is active and the run can start.
            MainScene.instance.GetCharGameObjectControl().UnLockCharacter(4001002, null);
            PlayerLoop.RunUntil(() => false, 90);
            Assert.True(MainScene.instance.GetCharGameObjectControl().GetCharHelper(4001002).EntityModels[0].activeSelf);
            Assert.True(MainScene.instance.CheckCanStart());
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void After_a_portal_the_runner_runs_on_the_new_track()
        {
            MainScene.instance.StartInfinityGameRun();
            GameManager game = GameManager.instance;

            // Revives whenever the resurrection dialog appears, and stops once the map manager
            // reports a main scene map other than 0, the sign that the portal was taken.
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                if (GameObject.Find("ResurrectionChoice") != null)
                {
                    game.BuyLife();
                    U3DTools.UISystem.UIManager.instance.UIRollback();
                }
                return game.mapManager.GetMainSceneMapID() != 0;
            }, 60 * 90));
            Vector3 entry = game.playerControl.GetPlayerPos();
            PlayerLoop.RunUntil(() => false, 60 * 3);

            Vector3 now = game.playerControl.GetPlayerPos();
            // Three seconds later the runner keeps its sideways position to one decimal place,
            // stays between 0 and 3 high, and has moved 30 to 70 m forward.
            Assert.Equal(entry.x, now.x, 1);
            Assert.InRange(now.y, 0f, 3f);
            Assert.InRange(now.z - entry.z, 30f, 70f);
            Assert.Empty(Game.Problems);
        }
    }
}
