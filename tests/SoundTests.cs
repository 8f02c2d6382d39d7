/*
 * Exercises the sound manager through a scene object named SoundParent, whose children are the
 * audio sources, each named "Sound_" plus its id. Each test starts from a reset game with static
 * data loaded, plays sounds by id, inspects the matching sources, then advances the player loop to
 * see finished effects removed.
 */
using System.Linq;
using U3DTools.SoundSystem;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class SoundTests
    {
        public SoundTests()
        {
            Game.Reset();
            StaticDataManager.instance.Init();
        }

        /// <summary>
        /// Collects each direct child of SoundParent named after the id, so the array length shows
        /// how many sources one id has created.
        /// </summary>
        static AudioSource[] Sources(uint id)
        {
            Transform parent = GameObject.Find("SoundParent").transform;
            return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i))
                .Where(t => t.name == "Sound_" + id).Select(t => t.GetComponent<AudioSource>()).ToArray();
        }

        [Fact]
        public void One_background_music_loops_and_finished_effects_go()
        {
            SoundManager.instance.PlayBGSound(90101);
            Assert.True(Sources(90101).Single().isPlaying && Sources(90101).Single().loop);
            SoundManager.instance.PlayBGSound(90102);
            Assert.False(Sources(90101).Single().isPlaying);
            Assert.True(Sources(90102).Single().isPlaying);
            // Switching back resumes the existing 90101 source rather than adding a second one,
            // since Single throws on more than one match.
            SoundManager.instance.PlayBGSound(90101);
            Assert.True(Sources(90101).Single().isPlaying);
            Assert.False(Sources(90102).Single().isPlaying);

            SoundManager.instance.PlaySound(90303);
            SoundManager.instance.PlaySound(90303);
            Assert.Equal(2, Sources(90303).Length);
            Assert.True(Sources(90303).All(s => s.isPlaying && !s.loop));

            // Runs 70 frames with a condition that never holds, giving the two non-looping effects
            // time to finish while the looping background source remains.
            PlayerLoop.RunUntil(() => false, 70);
            Assert.Empty(Sources(90303));
            Assert.Single(Sources(90101));
            Assert.Empty(Game.Problems);
        }
    }
}
