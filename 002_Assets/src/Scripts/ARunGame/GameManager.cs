/*
 * Runs one play session as a lazily created singleton. Init finds the scene camera and curve
 * helper, then builds MapManager, PlayerControl and BulletControl, each relying on what came
 * before. OnUpdate is subscribed to SupportBehaviour in the constructor and ticks the player,
 * bullets and map each frame unless paused. Death is flagged by OnDeath and handled at the end of
 * a frame, leading to a resurrection dialog or game over. Win, loss and the end of an unlimited
 * run compute score and gold and pass results to PlayerManager and UICachedData. They then tear
 * everything down with Dispose and open a result dialog.
 */
using U3DTools;
using U3DTools.Assets;
using U3DTools.Utility;
using U3DTools.UISystem;
using U3DTools.SoundSystem;
using U3DTools.TimerSystem;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ARunGame
{
	public class GameManager
	{
		//--------------------------------------member variables---------------------------------

		private static GameManager m_instance = null;

		//the category of this scene,including infinity & normal
		private eGameSceneType m_eGameSceneType;

		private Transform m_transCamera = null;
		private Camera m_cCamera = null;
		private GameObject m_objCharacter = null;
		/// <summary>
		/// Menu pause stops all of OnUpdate, including the run timer; it starts true, so nothing
		/// runs until StartRun resumes.
		/// </summary>
		private bool m_bMenuPause = true;
		/// <summary>
		/// Death pause stops gameplay updates but lets m_fRunTime keep counting; BuyLife clears it.
		/// </summary>
		private bool m_bDeathPause = true;
		private uint m_dwSceneID;
		/// <summary>
		/// Set by OnDeath and consumed by DeathDispose, so a death is handled at a fixed point in
		/// the frame.
		/// </summary>
		private bool m_bNeedDispose = false;

		/// <summary>
		/// One-shot action queued by GuideChecker; it is run and then cleared at the end of
		/// OnUpdate.
		/// </summary>
		private Action m_deleGuideAction = null;

		public MapManager mapManager{get;private set;}
		public BulletControl bulletControl{get;private set;}
		public PlayerControl playerControl{get;private set;}

		//--------------------------------------member methods--------------------------------

		//constructing
		public GameManager()
		{

			// Each instance hooks OnUpdate into SupportBehaviour's per-frame delegate before
			// InputManager subscribes its own, so this handler is invoked first.
			SupportBehaviour.instance.m_deleOnUpdate
				+= new SupportBehaviour.UpdateDelegate(OnUpdate);

			InputManager.instance.Init();
		}

		//initializing this class
		public void Init(GameObject go)
		{
			// Unlimited mode uses scene ID 0, which MapManager also treats as unlimited.
			m_eGameSceneType = eGameSceneType.eGameSceneType_Infinity;
            m_objCharacter = go;
			Init(0);

		}

		public void Init(GameObject go,uint sceneID)
		{
			m_eGameSceneType = eGameSceneType.eGameSceneType_Normal;
			m_objCharacter = go;
			Init(sceneID);
		}

		//initializing this class
		public void Init(uint sceneID)
		{
			TalkingDataHelper.instance.talkingDataMission.OnBegin(string.Format("Scene_{0}", sceneID));

            // Resets per-run state; m_bMenuPause true holds OnUpdate until StartRun calls
            // ResumeGame.
            m_bNeedDispose = false;
			m_dwSceneID = sceneID;
			m_bMenuPause = true;
			m_bDeathPause = false;
            m_fRunTime = 0;
			//get the main camera on the map
			ISceneCameraHelper sceneCameraHelper = GameObject.Find("SceneCameraHelper").GetComponent<ISceneCameraHelper>();
			// The camera comes from the scene's SceneCameraHelper object. That object and
			// CurveControl must both exist, since a failed GameObject.Find returns null and
			// GetComponent on it throws.
			m_transCamera = sceneCameraHelper.GetMainCamera().transform;
			m_cCamera = m_transCamera.GetComponent<Camera>();
            //init curveHelper
            m_cCurveHelper = GameObject.Find("CurveControl").GetComponent<ICurveHelper>();

			//new the class of MapManager
			mapManager = new MapManager(sceneID,this);

			//new the class of PlayerControl
			playerControl = new PlayerControl(this, m_objCharacter, PlayerManager.instance.SelectedChatacter);

			//new the class of BulletControl
			bulletControl = new BulletControl(this);
			// Order matters here. MapManager's constructor uses the curve helper and the camera's
			// skybox, so both are set first. InitFirstMap needs PlayerControl's run speed and must
			// run before the first OnUpdate clears MapManager's pending list.
			mapManager.InitFirstMap(playerControl.RunSpeed);

			//Scene Tips
			if (m_dwSceneID != 0)
			{
				//Init Scene Guide
				InitGuide();


				// Normal scenes only: after loading guides, a scene-number tip is spawned at the
				// start position and destroyed 10 seconds later.
				SingleSceneData sData = StaticDataManager.instance.sceneData.GetValue(m_dwSceneID);
				GameObject tip = GameObject.Instantiate<GameObject>(
					AssetsManager.instance.LoadAsset<GameObject>(sData.IDTipResource));
				tip.transform.position = MainScene.START_POS;
				ISceneNumTipHelper iSceneNumTip = tip.GetComponent<ISceneNumTipHelper>();
				iSceneNumTip.ChangeNum(sData.TipNum);
				GameObject.Destroy(tip, 10);
			}
		}

		//start running
		public void StartRun()
		{
			playerControl.SetWallFlag(false,true);
            ResumeGame();

			playerControl.CharacterControl.StartCameraOverride();
			playerControl.CharacterControl.ChangeState(
				PlayerCharacterControl.eCharacterControlState.eCharacterControlState_Run);
			playerControl.CharacterControl.InitCharControl();
		}

		//destroy this class
		public void Dispose()
		{
			// Teardown resets the input axis target and the curve to flat, disposes and nulls the
			// three controllers, clears all timers and resets the camera rotation. The OnUpdate
			// subscription remains. OnGameOver and OnNormalWin set m_bMenuPause before calling
			// Dispose, so OnUpdate returns before touching the nulled controllers.
			m_deleGuideAction = null;
            m_lstSceneGuides.Clear();
			InputManager.instance.SetXAxis(0);
			m_cCurveHelper.ChangeCurve(0, 0);
			bulletControl.Dispose();
			bulletControl = null;
			playerControl.Dispose();
			playerControl = null;
			mapManager.Dispose();
			mapManager = null;
			Timer.instance.ClearTimer();
			m_transCamera.eulerAngles = PlayerCharacterControl.PlayerCharacterStateBase.CAMERA_ROTATE;
			SoundManager.instance.StopBGSound();
			MainScene.instance.ResetMainScene();
		}

		//buy life
		public void BuyLife()
		{
			playerControl.OnBuyLife();
			// Clearing the death pause lets OnUpdate resume gameplay.
			m_bDeathPause = false;
		}

		//update by supportBehaviour
		public void OnUpdate()
		{
			if (m_bMenuPause)
				return;
            // Run time accumulates while death-paused, but not while menu-paused.
            m_fRunTime += Time.deltaTime;
			if (m_bDeathPause)
				return;

			// Player and bullets update before the map, which receives this frame's run distance
			// and speed. A death flagged during these calls is handled by DeathDispose in the same
			// frame.
			playerControl.OnUpdate();
			bulletControl.OnUpdate();
			mapManager.OnUpdate(playerControl.GetRunDistance(), playerControl.RunSpeed);
            DeathDispose();
			if (m_deleGuideAction != null)
			{
				m_deleGuideAction();
				m_deleGuideAction = null;
			}


		}

        #region scene guide
        private List<SceneGuide> m_lstSceneGuides = new List<SceneGuide>();

		void InitGuide()
		{
			// Lua returns null when the scene has no guide; otherwise an object[] of SceneGuide is
			// expected. A failed cast is logged and ends loading, keeping the guides added before
			// it.
			object obj = LuaManagerHelper.instance.CallLuaFunc.Invoke("CheckSceneHasGuide", m_dwSceneID);
			if (obj != null)
			{
				try
				{
					object[] objArr = (object[])obj;
					for (int i = 0; i < objArr.Length; i++)
					{
						m_lstSceneGuides.Add((SceneGuide)objArr[i]);
					}
				}
				catch(Exception e)
				{
                    Debug.Log(e.Message);
				}
			}
		}

		internal void GuideChecker()
		{
			for (int i = 0; i < m_lstSceneGuides.Count; i++)
			{
				// Exact equality: a guide triggers only when this check runs while the distance
				// equals it, and the first match wins. The id is copied to a local so the queued
				// lambda keeps its own value.
				if (playerControl.GetRunDistance() == m_lstSceneGuides[i].distance)
				{
					int id = m_lstSceneGuides[i].id;
					m_deleGuideAction = () => {
						LuaManagerHelper.instance.CallLuaFunc.Invoke("GuideEnter", id);
					};
					break;
				}
			}
		}
        #endregion

        #region methods of camera and skybox

        //camera control when crossing the portal
        public void PortalEnter(Vector3 entrance, Vector3 destination, uint skyBoxID)
		{
			// Positions are taken relative to the entrance and re-based on the destination. With
			// identity rotation and unit scale this is pos - entrance + destination, e.g. camera
			// (0,3,95), entrance (0,0,100) and destination (500,0,0) give (500,3,-5).
			ChangeMainCameraSkyBox(skyBoxID);

			Matrix4x4 matEntrance = Matrix4x4.TRS(entrance, Quaternion.identity, Vector3.one);
			Vector3 pos = matEntrance.inverse.MultiplyPoint3x4(m_transCamera.position);

			Vector3 characterPos = matEntrance.inverse.MultiplyPoint3x4(playerControl.CharacterControl.Pos);

			m_transCamera.position = destination + pos;
			playerControl.CharacterControl.SetPos(destination + characterPos);
			playerControl.CharacterControl.InitCharControl();
			// The camera is then snapped to the fixed offset from the moved player, replacing the
			// translated position set above.
			m_transCamera.position = playerControl.GetPlayerPos() + PlayerCharacterControl.PlayerCharacterStateBase.CAMERA_POS;
		}

		//change sky box of main camera
		public void ChangeMainCameraSkyBox(uint id)
		{
			// Adds a Skybox component on first use, then swaps its material for the asset loaded
			// by ID.
			Skybox sb = m_transCamera.GetComponent<Skybox>();
			if (sb == null)
				sb = m_transCamera.gameObject.AddComponent<Skybox>();
			sb.material = AssetsManager.instance.LoadAsset<Material>(id);
		}

		#endregion

		//pause the game
		public void PauseGame()
		{
			m_bMenuPause = true;
		}

		//resume the game(have being paused)
		public void ResumeGame()
		{
			m_bMenuPause = false;
		}


		//---------------------------------------member properties--------------------------------------

		//instance property of this class
		public static GameManager instance
		{
			get
			{
				// Created lazily on first access.
				if (m_instance == null)
					m_instance = new GameManager();
				return m_instance;
			}
		}

		//get the curveHelper
		public ICurveHelper GetCurveHelper()
		{
			return m_cCurveHelper;
		}

		//get the transform of camera
		public Transform GetCameraTrans()
		{
			return m_transCamera;
		}

		//get the position of camera
		public Vector3 GetCameraPos()
		{
			return m_transCamera.position;
		}

		//get the camera
		public Camera GetCamera()
		{
			return m_cCamera;
		}

		//aspect
		public float GetCameraAspect()
		{
			return m_cCamera.aspect;
		}

		//get the id of scene
		public uint GetSceneID()
		{
			return m_dwSceneID;
		}

        //trigger the death dispose
		public void OnDeath()
		{
			// Only flags the death; the response happens in DeathDispose during the next OnUpdate
			// that is not paused.
			m_bNeedDispose = true;
		}

		//death disposing
		public void DeathDispose()
		{
			if (m_bNeedDispose)
			{
				InputManager.instance.SetXAxis(0);
				m_bNeedDispose = false;
				m_bDeathPause = true;
				// A normal scene whose current map reports boss state ends at once; every other
				// death offers resurrection.
				if(m_eGameSceneType == eGameSceneType.eGameSceneType_Normal
				   && mapManager.GetCurrentSceneMap().GetBossState())
					OnGameOver();
				else
					UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_ResurrectionChoice);
			}
		}

		public eGameSceneType GetSceneType()
		{
			return m_eGameSceneType;
		}

		/// <summary>
		/// Adds one star level to sceneType for each threshold in cParams met in order, stopping at
		/// the first miss. Injure counts must be at or below the threshold, and every other metric
		/// at or above. E.g. Gold 1200 with thresholds 500, 1000, 1500 gives two steps past the
		/// start value. An unhandled condition leaves compareNum at 0.
		/// </summary>
		void SceneStarCalculate(ref eSceneType sceneType, uint[] cParams,eStarCondition sCondition)
		{
			Debug.LogFormat("eStarCondition_Gold : {0}", playerControl.GetTotalGainedGold());
			Debug.LogFormat("eStarCondition_Score : {0}", CaculateScore());
			Debug.LogFormat("eStarCondition_ObstacleKill : {0}", playerControl.GetObsKillCount());
			Debug.LogFormat("eStarCondition_MonsterKill : {0}", playerControl.GetMonsterKillCount());
			Debug.LogFormat("eStarCondition_Injure : {0}", playerControl.GetInjuryCount());
			Debug.LogFormat("eStarCondition_ComboCount : {0}", playerControl.GetHighestGoldMultiply());

			uint compareNum = 0;
			switch (sCondition)
			{
				case eStarCondition.eStarCondition_Gold:
					compareNum = playerControl.GetTotalGainedGold();
					break;
				case eStarCondition.eStarCondition_Score:
					compareNum = CaculateScore();
					break;
				case eStarCondition.eStarCondition_ObstacleKill:
					compareNum = playerControl.GetObsKillCount();
					break;
				case eStarCondition.eStarCondition_MonsterKill:
					compareNum = playerControl.GetMonsterKillCount();
					break;
				case eStarCondition.eStarCondition_Injure:
					compareNum = playerControl.GetInjuryCount();
					break;
				case eStarCondition.eStarCondition_ComboCount:
					compareNum = playerControl.GetHighestGoldMultiply();
					break;
			}
			for (int i = 0; i < SingleSceneData.STAR_COUNT; i++)
			{
				if (sCondition != eStarCondition.eStarCondition_Injure && compareNum >= cParams[i])
				{
					sceneType = (eSceneType)((int)sceneType + 1);
					continue;
				}
				else if (sCondition == eStarCondition.eStarCondition_Injure && compareNum <= cParams[i])
				{
					sceneType = (eSceneType)((int)sceneType + 1);
					continue;
				}
				break;
			}
		}

		public void OnNormalWin()
		{
			TalkingDataHelper.instance.talkingDataMission.OnCompleted(string.Format("Scene_{0}", m_dwSceneID));

			// Scoring, stars, pass record and drop all run before Dispose nulls playerControl; the
			// win dialog opens last.
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("SceneID", m_dwSceneID.ToString());
			dic.Add("ReviveCount", playerControl.GetReviveCount().ToString());
			TalkingDataHelper.instance.talkingData.OnEvent("SceneReviveCount",dic);
			m_bMenuPause = true;
			uint score = CaculateScore();
			uint gold = CaculateGold(score);
			SingleSceneData data = StaticDataManager.instance.sceneData.GetValue(m_dwSceneID);
			eSceneType sType = eSceneType.eSceneType_Pass;
			SceneStarCalculate(ref sType, data.GetStarParams(), data.StarCondition);
			Dictionary<string, object> dic1 = new Dictionary<string, object>();
			dic1.Add("SceneID", m_dwSceneID.ToString());
			// Star count is the number of steps past eSceneType_Pass.
			dic1.Add("StarCount", ((int)sType - (int)eSceneType.eSceneType_Pass).ToString());
			TalkingDataHelper.instance.talkingData.OnEvent("ScenePassStarCount", dic1);

			//是否产生三星完成事件(之前没有三星过，并且这次获得了三星)
			bool bCanNewThreeStar = sType == eSceneType.eSceneType_ThreeStars;
			if (bCanNewThreeStar)
				bCanNewThreeStar = PlayerManager.instance.GetSceneState(m_dwSceneID) != eSceneType.eSceneType_ThreeStars;

			PlayerManager.instance.PassScene(m_dwSceneID, sType);
			// Lua decides the drop from scene, star count, the new-three-star flag and gold; the
			// result is cast to GameDrop.
			GameDrop drop = (GameDrop)
				LuaManagerHelper.instance.CallLuaFunc.Invoke("SceneDrop", m_dwSceneID, (int)sType - (int)eSceneType.eSceneType_Pass, bCanNewThreeStar, gold);
			ProcessDrop(drop);

			//cache the passed sceneStarCount
			uint dataID = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetCacheDataID", "SceneStarCount"));
			int iValue = (int)sType - (int)eSceneType.eSceneType_Pass;
			UICachedData.instance.SetValue(dataID, iValue);
			Dispose();

			UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_NormalWin);
		}

		public void OnNormalLose()
		{
			TalkingDataHelper.instance.talkingDataMission.OnFailed(string.Format("Scene_{0}", m_dwSceneID), "Death");
			Dispose();
			UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_NormalLose);
		}

		private void ProcessDrop(GameDrop drop)
		{
			uint dataID = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetCacheDataID", "GameDrop"));
			PlayerManager.instance.ProcessSceneDrop(drop);
			UICachedData.instance.SetValue(dataID, drop);
		}

		/// <summary>
		/// Seconds played while not menu-paused; reset in Init.
		/// </summary>
		private float m_fRunTime;
		private ICurveHelper m_cCurveHelper;

		public void OnGameOver()
		{
			// Pauses, then routes by mode: unlimited runs go to the result screen, normal scenes
			// to the loss path.
			m_bMenuPause = true;
			if (m_eGameSceneType == eGameSceneType.eGameSceneType_Infinity)
				OnInfinityOver();
			else if (m_eGameSceneType == eGameSceneType.eGameSceneType_Normal)
				OnNormalLose();
		}

		/// <summary>
		/// 结算总得分，等于跑酷分*清障加成
		/// </summary>
		private uint CaculateScore()
		{
			// Clearing addition is in ten-thousandths: 12000 means ×1.2, so a running score of
			// 5000 yields 6000. The cast truncates any fraction.
			float addition = playerControl.GetClearingAdditionScore()*0.0001f;
			return (uint)(playerControl.GetRunningScore() * addition);
		}

		public uint CaculateGold(uint score)
		{
			uint baseGold;
			if (m_eGameSceneType == eGameSceneType.eGameSceneType_Normal)
				baseGold = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("NormalSceneCaculateGold", score));
			else
				baseGold = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("InfinityRunCaculateGold", score));
			// Base gold from the mode's Lua formula is scaled by clearing gold in ten-thousandths:
			// 10000 keeps it unchanged, and 15000 turns 200 into 300.
			float rate = playerControl.GetClearingGold()*0.0001f;
			return (uint)(baseGold * rate);
		}

		private void OnInfinityOver()
		{
			TalkingDataHelper.instance.talkingDataMission.OnCompleted(string.Format("Scene_{0}", m_dwSceneID));
			// Distance, score and gold are cached for the result window, and progress counters are
			// updated, before Dispose nulls playerControl.
			PassDisctance();
			//计算分数
			uint score = CaculateScore();

			//计算金币
			uint goldSum = CaculateGold(score);

			//奖励金币
			PlayerManager.instance.GoldChange(goldSum, true);
			//缓存reslut界面的baseScore;
			PassBaseScore(score);

			//缓存reslut界面的isHigh;
			PassIsHigh(score);

			//缓存reslut界面的gainedGold;
			PassGold(goldSum);

			//日常任务：跑酷无受击距离
			PlayerManager.instance.PlayerDailyTask.
				OnDailyTask(eDailyTaskCondition.eDailyTaskCondition_Infinity_RunDistance_NoInjury, 0,
							playerControl.GetNoInjuryRunDistance());

			//日常任务：跑酷次数
			PlayerManager.instance.PlayerDailyTask.
				OnDailyTask(eDailyTaskCondition.eDailyTaskCondition_Infinity_RunTime, 0, 1);

			//日常任务：跑酷拾取金币数
			PlayerManager.instance.PlayerDailyTask.
				OnDailyTask(eDailyTaskCondition.eDailyTaskCondition_Infinity_GoldCollect, 0, playerControl.GetTotalGainedGold());
			Dispose();
			UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_ResultWindow);
		}

		#region work with cachedData & infinity result

		private void PassIsHigh(uint totalScore)
		{
			uint dataID = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetCacheDataID", "IsBestScore"));
			// Strictly greater, so matching the high score is not a new best. The stored best is
			// raised before the flag is cached.
			bool value = PlayerManager.instance.HighScore < totalScore;
			if (value)
				PlayerManager.instance.SetHighScore(totalScore);
			UICachedData.instance.SetValue(dataID, value);
		}

		private void PassBaseScore(uint score)
		{
			uint dataID = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetCacheDataID", "BaseScore"));
			UICachedData.instance.SetValue(dataID, score);
		}

		private void PassGold(uint gold)
		{
			//成就GoldCollect
			PlayerManager.instance.PlayerAchievement.
				OnAchievement(eAchievementCondition.eAchievementCondition_Infinity_GoldCollect, 0, gold);
			uint dataID = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetCacheDataID", "GainedGold"));
			UICachedData.instance.SetValue(dataID, gold);
		}

		void PassDisctance()
		{
			//成就RunDistance
			PlayerManager.instance.PlayerAchievement.
				OnAchievement(eAchievementCondition.eAchievementCondition_Infinity_RunDistance, 0, playerControl.GetRunDistance());
			//缓存reslut界面的runDistance;
			uint dataID = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetCacheDataID", "RunDistance"));
			UICachedData.instance.SetValue(dataID, playerControl.GetRunDistance());
		}

		#endregion
	}
}
