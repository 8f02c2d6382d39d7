/*
 * Drives the timer singleton with fixed 0.25-second frames. One test records when each event of a
 * chained timer fires. The other counts the firings of a scaled timer and of a timer created with
 * true through pause, resume, a zero time scale, removal and clearing.
 */
using System.Collections.Generic;
using U3DTools.TimerSystem;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class TimerTests
    {
        public TimerTests() { Game.Reset(); }

        /// <summary>
        /// Each step advances time by 0.25, so ten frames cover 2.5 seconds.
        /// </summary>
        static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                PlayerLoop.Step(0.25f);
        }

        [Fact]
        public void A_timer_fires_its_chained_events_in_order_as_time_passes()
        {
            List<string> fired = new List<string>();
            Timer.instance.CreateTimer()
                .DoDirectly(f => fired.Add("direct " + Time.time))
                .OneShot(0.5f, f => fired.Add("oneshot " + Time.time))
                .Repeat(0.25f, 2, f => fired.Add("repeat " + Time.time))
                .PreFrame(0.5f, f => fired.Add("preframe " + f + " " + Time.time))
                .OneShot(0.25f)
                .DoDirectly(f => fired.Add("end " + Time.time));
            Frames(10);

            // Each entry records its firing time, for example the two repeats 0.25 apart at 0.75
            // and 1, and the preframe passing its elapsed 0.25 and then 0.5 of its span. The empty
            // 0.25 one-shot only delays the end event to 2.
            Assert.Equal(new[] { "direct 0.25", "oneshot 0.5", "repeat 0.75", "repeat 1", "preframe 0.25 1.25", "preframe 0.5 1.5", "end 2" }, fired);
        }

        [Fact]
        public void Timers_pause_resume_go_away_and_may_ignore_the_time_scale()
        {
            int scaled = 0, unscaled = 0;
            // Repeat without a count keeps firing, once every 0.25 seconds, so each frame adds
            // one.
            uint id = Timer.instance.CreateTimer().Repeat(0.25f, f => scaled++);
            Timer.instance.CreateTimer(true).Repeat(0.25f, f => unscaled++);
            Frames(4);
            Assert.Equal(4, scaled);

            Assert.True(Timer.instance.PauseTimer(id));
            Frames(4);
            Assert.Equal(4, scaled);
            Assert.True(Timer.instance.ResumeTimer(id));
            Frames(4);
            Assert.Equal(8, scaled);

            // At time scale 0 the scaled timer stalls at 8, while the unscaled timer goes on and
            // reaches 16 after 16 frames.
            Time.timeScale = 0f;
            Frames(4);
            Assert.Equal(8, scaled);
            Assert.Equal(16, unscaled);
            Time.timeScale = 1f;

            Assert.True(Timer.instance.RemoveTimer(id));
            // Removing the same id a second time reports false.
            Assert.False(Timer.instance.RemoveTimer(id));
            Frames(4);
            Assert.Equal(8, scaled);
            // The unscaled timer reached 20 after the four frames following the removal. It stays
            // at 20 after ClearTimer, so clearing drops that timer too.
            Timer.instance.ClearTimer();
            Frames(4);
            Assert.Equal(20, unscaled);
        }
    }
}
