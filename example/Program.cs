// Unity's part and no more: the folders, the main scene's objects that the game finds by name, the start
// on a game object and the player loop. Then it plays as a user would, through the calls that the UI's
// buttons and the input module make, and prints what the game did.
using System;
using System.IO;
using System.Linq;
using ARunGame;
using U3DTools.UISystem;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Frames runs about seconds × 60 player-loop steps, with the fraction cut off.
    /// </summary>
    const float FRAME = 1f / 60f;
    const ushort HOME_DIALOG = 6;   // the UI's own id for its home dialog (Resources/Lua/UI.txt)

    /// <summary>
    /// The condition never holds, so the frame count alone bounds the run.
    /// </summary>
    static void Frames(float seconds) { PlayerLoop.RunUntil(() => false, (int)(seconds / FRAME)); }

    static bool Shown(string dialog) { return GameObject.Find(dialog) != null; }

    static void Say(string what) { Console.WriteLine("== " + what); }

    static int Main(string[] args)
    {
        // The first argument not starting with -- names the save folder. Without one, each
        // execution gets a fresh folder under the temp path, so earlier saves never carry over.
        string folder = args.FirstOrDefault(a => !a.StartsWith("--"));
        Application.persistentDataPath = folder ?? Path.Combine(Path.GetTempPath(), "ARunGame-example", Guid.NewGuid().ToString("N"));
        // A fixed seed gives UnityEngine.Random the same sequence on every execution.
        UnityEngine.Random.InitState(7);
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scene/Main"));
        // --release turns on ReleaseMode, so GameStart waits for initialization and caches every
        // resource bundle before StartGame.
        new GameObject("GameStart").AddComponent<GameStart>().ReleaseMode = args.Contains("--release");
        // Steps frames until Home appears, giving up after 600 frames, ten seconds at FRAME.
        PlayerLoop.RunUntil(() => Shown("Home"), 600);

        Say("Turn the carousel to the next runner, buy and select it");
        MainSceneTouchEvent touch = GameObject.Find("MainSceneTouchEvent").GetComponent<MainSceneTouchEvent>();
        // Unless rotation mode is on, +100 clears the default threshold of 50 in the positive
        // direction, which reaches MainScene.MoveBackward.
        touch.OnSwipe(100f);
        Frames(1f);
        uint runner = 4001002;
        // Buying and unlocking happen only when the runner isn't owned yet, so a reused save
        // folder skips them.
        if (!PlayerManager.instance.CheckCharacter(runner))
        {
            PlayerManager.instance.BuyCharacter(runner);
            MainScene.instance.GetCharGameObjectControl().UnLockCharacter(runner, null);
            Frames(1.5f);
        }
        PlayerManager.instance.SetSelectedCharacter(runner);
        Say("Can start with runner " + runner + ": " + MainScene.instance.CheckCanStart());

        Say("Infinity run");
        MainScene.instance.StartInfinityGameRun();
        PlayerLoop.RunUntil(() => Shown("IngameUI"), 600);
        // Run stops early when the run ends or a revive offer appears; the checks below sort out
        // which of those happened.
        Run(90f);
        // A revive offer is declined by ending the game directly; a run still going after 90 s is
        // paused first and then ended.
        if (Shown("ResurrectionChoice"))
        {
            Say("Give up instead of reviving");
            GameManager.instance.OnGameOver();
        }
        else if (Shown("IngameUI"))
        {
            Say("Quit the run from the pause menu");
            GameManager.instance.PauseGame();
            GameManager.instance.OnGameOver();
        }
        Frames(0.5f);
        Say("Result shown: " + Shown("ResultWindow") + "; take it");
        // Opens the home dialog by its id, which is how this example leaves the result screen.
        UIManager.instance.ShowDialog(HOME_DIALOG);
        Frames(0.5f);

        Say("Story scene 1001001");
        MainScene.instance.StartSceneGameRun(1001001);
        PlayerLoop.RunUntil(() => Shown("IngameUI"), 600);
        Run(90f);
        // Revives while the offer is shown and fewer than three revives have been used. After each
        // one, UIRollback steps back from the offer and the run continues for up to another 90 s.
        while (Shown("ResurrectionChoice") && GameManager.instance.playerControl.GetReviveCount() < 3)
        {
            Say("Revive");
            GameManager.instance.BuyLife();
            UIManager.instance.UIRollback();
            Run(90f);
        }
        Say("Win shown: " + Shown("NormalWin") + ", lose shown: " + Shown("NormalLose"));
        UIManager.instance.ShowDialog(HOME_DIALOG);
        Frames(0.5f);
        PlayerLoop.Quit();

        Say(string.Format("Gold {0}, diamonds {1}, high score {2}, scene 1001001 {3}, scene 1001002 {4}",
            PlayerManager.instance.Gold, PlayerManager.instance.Diamond, PlayerManager.instance.HighScore,
            PlayerManager.instance.GetSceneState(1001001), PlayerManager.instance.GetSceneState(1001002)));
        // Counts the analytics calls recorded by the TalkingData component on the
        // TalkingDataHelper object.
        Say("Analytics calls: " + GameObject.Find("TalkingDataHelper").GetComponent<TalkingData>().Calls.Count);
        return 0;
    }

    // Runs until the run ends or the time is up: jumps now and then, attacks, moves to the sides and back.
    static void Run(float seconds)
    {
        // Each pass covers half a second, so step counts half-seconds. It jumps at steps 0, 6, 12
        // and so on, and attacks at 1, 4, 7 and so on. In each 20-step cycle it steers left at 5
        // and right at 7, stays centred otherwise, and holds the jump button from 9 to 10.
        // Example: t = 3.5 gives step 7, an attack and a right steer.
        for (float t = 0; t < seconds && Shown("IngameUI") && !Shown("ResurrectionChoice"); t += 0.5f)
        {
            int step = (int)(t * 2);
            if (step % 6 == 0)
                InputManager.instance.OnJumpClick();
            if (step % 3 == 1)
                InputManager.instance.OnAttackClick();
            InputManager.instance.SetXAxis(step % 20 == 5 ? -1 : step % 20 == 7 ? 1 : 0);
            if (step % 20 == 9)
                InputManager.instance.SetJumpBtn(true);
            if (step % 20 == 10)
                InputManager.instance.SetJumpBtn(false);
            Frames(0.5f);
        }
        // The summary line is printed only while a player control exists.
        if (GameManager.instance.playerControl != null)
            Say(string.Format("Ran {0} m, score {1}, gold {2}, energy {3}", GameManager.instance.playerControl.GetRunDistance(),
                GameManager.instance.playerControl.GetRunningScore(), GameManager.instance.playerControl.GetTotalGainedGold(),
                GameManager.instance.playerControl.GetEnergy()));
    }
}
