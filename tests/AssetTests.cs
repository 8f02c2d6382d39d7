using System;
using System.IO;
using U3DTools.Assets;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class AssetTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so each test starts from the state that
        /// Game.Reset leaves.
        /// </summary>
        public AssetTests() { Game.Reset(); }

        [Fact]
        public void Development_mode_loads_assets_and_packed_sprites_from_resources()
        {
            StaticDataManager.instance.Init();
            GameObject model = AssetsManager.instance.LoadAsset<GameObject>(4101001);
            Assert.NotNull(model.GetComponent<CharacterControlHelper>());
            Assert.Equal("6001003", AssetsManager.instance.LoadPackedSprite(6001003).name);
            // Assert.Throws wants exactly Exception, not a subclass, so a more specific throw for
            // an unknown sprite fails the test.
            Assert.Throws<Exception>(() => AssetsManager.instance.LoadPackedSprite(6001099));
        }

        /// <summary>
        /// Queues the id, starts caching and runs frames, up to RunUntil's cap of 10, until the
        /// callback has fired.
        /// </summary>
        bool Cache(uint id)
        {
            bool done = false;
            AssetsManager.instance.CacheAsset(id);
            Assert.True(AssetsManager.instance.StartCacheAsset(() => done = true));
            return PlayerLoop.RunUntil(() => done, 10);
        }

        [Fact]
        public void Release_mode_loads_bundles_with_their_dependencies_and_unloads_what_nothing_needs()
        {
            AssetsManager.instance.SetAsReleaseMode();
            StaticDataManager.instance.Init();
            // a bundle in persistentDataPath goes before the one in StreamingAssets
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Model"));
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Model", "Weapon"), "{\"Model/Weapon\": {\"name\": \"Updated\"}}");

            Assert.True(Cache(4101001));
            // Caching an id that is already loaded still succeeds.
            Assert.True(Cache(4101001));
            // 5501001 is loaded only as a dependency of 4101001.
            Assert.True(AssetBundleManager.instance.CheckIsAssetLoaded(5501001));
            Assert.NotNull(AssetsManager.instance.LoadAsset<GameObject>(4101001).GetComponent<CharacterControlHelper>());
            Assert.Equal("Updated", AssetsManager.instance.LoadAsset<GameObject>(5501001).name);
            Assert.True(Cache(4101002));

            // 4101002 still needs 5501001, so removing 4101001 leaves the dependency in place.
            Assert.True(AssetBundleManager.instance.RemoveCachedAsset(4101001));
            Assert.True(AssetBundleManager.instance.StartRemoveAssets());
            Assert.False(AssetBundleManager.instance.CheckIsAssetLoaded(4101001));
            Assert.True(AssetBundleManager.instance.CheckIsAssetLoaded(5501001));

            Assert.True(AssetBundleManager.instance.RemoveCachedAsset(4101002));
            Assert.True(AssetBundleManager.instance.StartRemoveAssets());
            Assert.False(AssetBundleManager.instance.CheckIsAssetLoaded(5501001));
            // Removing an id that is no longer cached gives false.
            Assert.False(AssetBundleManager.instance.RemoveCachedAsset(4101002));
            Assert.Empty(Game.Problems);
        }
    }
}
