/*
 * Takes one pooled effect through its life in ObjectPoolManager: a preload spread over frames,
 * lending and naming instances, taking them back, shrinking over time, and disposal.
 * PlayerLoop.Step advances simulated frames, so the counts are checked between steps. The last
 * part shows that disposing a pool while it is still preloading leaves the next pool's preload
 * working.
 */
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class ObjectPoolTests
    {
        const uint EFFECT = 80619;

        public ObjectPoolTests()
        {
            Game.Reset();
            StaticDataManager.instance.Init();
        }

        [Fact]
        public void A_pool_preloads_lends_takes_back_shrinks_and_goes()
        {
            ObjectPoolManager pools = ObjectPoolManager.instance;
            // Two preloads a frame, so the five cached objects take three steps, reaching 2, then
            // 4, then 5.
            pools.SetPreloadPreFrame(2);
            Assert.True(pools.CacheObject(EFFECT, 5, 6, 1, 2000));
            // A second CacheObject for the same ID is refused while the pool exists.
            Assert.False(pools.CacheObject(EFFECT, 5, 6, 1, 2000));
            PlayerLoop.Step(0.25f);
            Assert.Equal(2, pools.GetTotalItemCount());
            PlayerLoop.Step(0.25f);
            PlayerLoop.Step(0.25f);
            Assert.Equal(5, pools.GetTotalItemCount());
            Assert.True(pools.CacheCompleteState);

            GameObject first = pools.InstantiateObject(EFFECT, new Vector3(1, 2, 3), Vector3.zero);
            Assert.True(first.activeSelf);
            Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
            Assert.Equal("80619_0000", first.name);
            GameObject lent = null;
            // The first lend plus five more reach the cap of six. The seventh lend hands back the
            // earliest object, and the eighth hands back the one named with suffix 0001.
            for (int i = 0; i < 5; i++)
                lent = pools.InstantiateObject(EFFECT, Vector3.zero, Vector3.zero);
            Assert.Equal(6, pools.GetTotalItemCount());
            Assert.Same(first, pools.InstantiateObject(EFFECT, Vector3.zero, Vector3.zero));
            Assert.Equal("80619_0001", pools.InstantiateObject(EFFECT, Vector3.zero, Vector3.zero).name);

            Assert.True(pools.DestroyObject(first));
            Assert.False(first.activeSelf);
            Assert.False(pools.DestroyObject(first));

            // After twelve quarter-second steps the pool is back to five, and the returned object
            // is destroyed, so Unity's overloaded == reports it as null.
            for (int i = 0; i < 12; i++)
                PlayerLoop.Step(0.25f);
            Assert.Equal(5, pools.GetTotalItemCount());
            Assert.True(first == null);

            Assert.True(pools.DisposePool(EFFECT));
            PlayerLoop.Step(0.25f);
            Assert.Equal(0, pools.GetPoolCount());
            Assert.True(lent == null);

            // a pool that goes before its preload is done holds up no other pool
            Assert.True(pools.CacheObject(EFFECT, 5, 6, 1));
            // Disposing before any step runs the preload; the next pool still preloads its 2
            // objects in one step.
            Assert.True(pools.DisposePool(EFFECT));
            Assert.True(pools.CacheObject(81001, 2, 6, 1));
            PlayerLoop.Step(0.25f);
            Assert.Equal(2, pools.GetTotalItemCount());
        }
    }
}
