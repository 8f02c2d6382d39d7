/*
 * Boots the game in two stages. Start sets up logging and, in release mode, the asset manager.
 * Update then waits, in release mode, for as long as InitializationManager reports Process, and
 * does the rest of the work once. That work loads static data, reports the start to TalkingData
 * and sets up the player's data. It then either queues every resource bundle and hands StartGame
 * to the cache step, or calls StartGame straight away. StartGame runs Lua, fills the object pools
 * and gives the main scene every character.
 */
using System.Linq;
using UnityEngine;
using U3DTools.Assets;
using U3DTools.LoggerSystem;
using U3DTools.Utility;

namespace ARunGame
{
    /// <summary>
    /// 游戏入口: 首个场景上的启动脚本, 依次启动日志, 资源模式, 静态数据, Lua, 统计, 玩家数据, 对象池和主场景.
    /// </summary>
    public class GameStart : MonoBehaviour
    {
        public bool ReleaseMode = false;
        public int LogLevel = (int)U3DTools.LoggerSystem.LogLevel.LogLevel_Log;
        public string AppID = "ARunGame";
        public string ChannelID = "Default";

        private const uint OBSTACLE_BREAK_EFFECT = 80619;
        private bool m_bStarted = false;

        void Start()
        {
            LoggerManager.instance.Init(LogLevel);
            if (ReleaseMode)
                AssetsManager.instance.SetAsReleaseMode();
        }

        void Update()
        {
            //发布模式下等待Lua和数据表解压完成
            if (m_bStarted || (ReleaseMode && InitializationManager.instance.Process))
                return;
            // The flag is set before the work below, so no later frame repeats it, even while
            // release-mode caching is still under way.
            m_bStarted = true;

            StaticDataManager.instance.Init();
            //存档的画面质量要在加载资源包之前生效
            TalkingDataHelper.instance.talkingData.OnStart(AppID, ChannelID);
            PlayerManager.instance.InitPlayerManager();
            if (ReleaseMode)
            {
                //发布模式下先加载全部资源包
                foreach (uint id in StaticDataManager.instance.resourcesData.GetIDs())
                    AssetsManager.instance.CacheAsset(id);
                // StartGame is passed as the callback of StartCacheAsset instead of being called
                // here.
                AssetsManager.instance.StartCacheAsset(StartGame);
            }
            else
                StartGame();
        }

        void StartGame()
        {
            LuaManager.instance.Init();

            //地图物体和中景建筑由对象池实例化
            foreach (uint id in StaticDataManager.instance.gridStylesData.GetAllResources())
                ObjectPoolManager.instance.CacheObject(id, 5, 200, 5);
            MidBuildingData mids = StaticDataManager.instance.midBuildingData;
            foreach (uint id in mids.GetLeftBuildings().Concat(mids.GetRightBuildings()))
                ObjectPoolManager.instance.CacheObject(mids.GetValue(id).ResourceID, 2, 20, 2);
            ObjectPoolManager.instance.CacheObject(OBSTACLE_BREAK_EFFECT, 2, 20, 2);

            foreach (uint id in StaticDataManager.instance.charactersData.GetIDs())
                MainScene.instance.AddCharacter(id);
            MainScene.instance.Init();
        }

        void OnApplicationQuit()
        {
            TalkingDataHelper.instance.talkingData.OnEnd();
        }
    }
}
