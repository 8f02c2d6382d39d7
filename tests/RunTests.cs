using ARunGame;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class RunTests
    {
        [Fact]
        public void After_a_portal_the_runner_runs_on_the_new_track()
        {
            Game.Reset();
            UnityEngine.Random.InitState(7);
            Game.Start();
            MainScene.instance.StartInfinityGameRun();
            GameManager game = GameManager.instance;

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
            Assert.Equal(entry.x, now.x, 1);
            Assert.InRange(now.y, 0f, 3f);
            Assert.InRange(now.z - entry.z, 30f, 70f);
            Assert.Empty(Game.Problems);
        }
    }
}
