/*
 * Owns the scene maps of one run and the small pool of tracks they sit on. Construction picks a
 * start branch and queues the first map: Lua supplies it for scene ID 0, and scene data supplies
 * it otherwise. Maps created or removed later wait in m_lstNeedAddMap and m_lstNeedRemove. These
 * queues are applied to m_dicSceneMaps only after each OnUpdate has updated the live maps. The
 * main map ID selects whose curve values UpdateCurve eases toward, and ChangeMainSceneMap moves it
 * when a portal is crossed. The class also hands out mid buildings, picked at random by style from
 * static data.
 */
using U3DTools;
using U3DTools.Assets;
using U3DTools.Utility;
using UnityEngine;
using System.Collections.Generic;

namespace ARunGame
{
	public class MapManager
	{
		//-----------------------------------member variables-----------------------------------

		const int CACHED_TRACK_NUM = 3;

		public GameManager gameManager{get;private set;}


		/// <summary>
		/// Rates, in curve units per second, at which UpdateCurve moves the applied curve toward
		/// the main map's values; X moves five times faster than Y.
		/// </summary>
		const float CURVE_Y_SPEED = 0.1f;
		private const float CURVE_X_SPEED = 0.5f;
		private float m_fCurveX = 0;
		private float m_fCurveY = 0;

		/// <summary>
		/// ID of the map being followed; it starts at 0, which is the ID CreateNewSceneMap gives
		/// the first map.
		/// </summary>
		uint m_dwMainSceneMapID = 0;
		private Dictionary<uint, SingleSceneMap> m_dicSceneMaps;
		private List<Track> m_lstTracks;

		/// <summary>
		/// Pending changes to m_dicSceneMaps, applied after the update loop in OnUpdate so the
		/// dictionary is not changed while it is being enumerated.
		/// </summary>
		private List<uint> m_lstNeedRemove;
		private List<SingleSceneMap> m_lstNeedAddMap;
		private uint m_dwSceneID;
		private uint m_dwSceneCount;
		private bool m_bIsInfinity;
		private bool m_bIsDoubleGold;

		/// <summary>
		/// Index passed to Lua's GetPortal; it starts at 1 and advances by one per
		/// GetPortalTargetID call.
		/// </summary>
		int m_iPortalIndex = 1;

		/// <summary>
		/// Index of the last mid building chosen on each side, used to avoid picking the same one
		/// twice in a row.
		/// </summary>
		int m_iLastLeftMidID = 0;
		int m_iLastRightMidID = 0;

		SingleMidBuildingData[] m_arrLeftMidDatas;
		SingleMidBuildingData[] m_arrRightMidDatas;


		//----------------------------------------METHODS------------------------------------

		public MapManager(uint sceneID, GameManager gManager)
		{
			gameManager = gManager;
			m_dicSceneMaps = new Dictionary<uint, SingleSceneMap>();
			m_lstTracks = new List<Track>();
			m_lstNeedRemove = new List<uint>();
			m_lstNeedAddMap = new List<SingleSceneMap>();
			m_dwSceneID = sceneID;
			// Scene ID 0 marks unlimited mode.
			m_bIsInfinity = (m_dwSceneID == 0);
			Init();
		}

		//Get sceneID
		public uint GetSceneID()
		{
			return m_dwSceneID;
		}

		public uint GetMainSceneMapID()
		{
			return m_dwMainSceneMapID;
		}

		public bool GetDoubleGoldState()
		{
			return m_bIsDoubleGold;
		}

		public void SetDoubleGoldState(bool b)
		{
			m_bIsDoubleGold = b;
			// Only maps already in the dictionary receive the new state.
			foreach (KeyValuePair<uint, SingleSceneMap> kvp in m_dicSceneMaps)
				kvp.Value.SetDoubleGoldState(b);
		}

		//determine whether is in unlimited mode
		public bool GetIsInfinity()
		{
			return m_bIsInfinity;
		}

		//initialize
		private void Init()
		{
			// Pushes the initial flat curve (0, 0) before any map exists.
			gameManager.GetCurveHelper().ChangeCurve(m_fCurveX, m_fCurveY);
			//track
			for (int i = 0; i < CACHED_TRACK_NUM; i++)
			{
				Track t = new Track(i);
				m_lstTracks.Add(t);
			}
			InitMidBuilding();
			uint startBranchID;
			// Unlimited mode asks Lua for a random start set; a normal scene reads its start
			// branch from static scene data.
			if (m_dwSceneID == 0)
			{
                startBranchID = System.Convert.ToUInt32( LuaManagerHelper.instance.CallLuaFunc.Invoke("GetRandomInfinitySet"));
			}
			else
			{
				SingleSceneData sceneData = StaticDataManager.instance.sceneData.GetValue(m_dwSceneID);
				startBranchID = sceneData.StartBranchID;
			}
			CreateNewSceneMap(startBranchID, 0);
			// The first map is still in the pending-add list, not the dictionary, so its sky box
			// is read from m_lstNeedAddMap[0].
			gameManager.ChangeMainCameraSkyBox(m_lstNeedAddMap[0].GetSkyBoxID());
		}

		public void InitFirstMap(uint speed)
		{
			// Works only before the first OnUpdate, which moves the pending map into the
			// dictionary and clears this list.
			m_lstNeedAddMap[0].OnUpdate(0, speed);
		}

		public uint GetPortalTargetID()
		{
            // Post-increment, so the first call passes 1, the next 2, and so on.
            uint nextID = System.Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.
                                                   Invoke("GetPortal", m_dwSceneID, m_iPortalIndex++));
			return nextID;
		}

		void InitMidBuilding()
		{
			uint[] leftIDs = StaticDataManager.instance.midBuildingData.GetLeftBuildings();
			m_arrLeftMidDatas = new SingleMidBuildingData[leftIDs.Length];
			for (int i = 0; i < m_arrLeftMidDatas.Length; i++)
			{
				m_arrLeftMidDatas[i] = StaticDataManager.instance.midBuildingData.GetValue(leftIDs[i]);
			}

			uint[] rightIDs = StaticDataManager.instance.midBuildingData.GetRightBuildings();
			m_arrRightMidDatas = new SingleMidBuildingData[rightIDs.Length];
			for (int i = 0; i < m_arrRightMidDatas.Length; i++)
			{
				m_arrRightMidDatas[i] = StaticDataManager.instance.midBuildingData.GetValue(rightIDs[i]);
			}
		}

		public MapMidBuilding GetNewMidLeft(int style, Vector3 pos)
		{
			//该风格只有一个建筑时可以重复使用
			int last = System.Array.FindAll(m_arrLeftMidDatas, d => d.Style == style).Length > 1 ? m_iLastLeftMidID : -1;
			// last is -1 when the style has a single building, so the reroll loop may pick it
			// again; otherwise the previous pick is rejected. Draws repeat until the index has the
			// requested style, e.g. styles [1,2,1] with last 0 force index 2 for style 1.
			int id = Random.Range(0, m_arrLeftMidDatas.Length);
			while (id == last || m_arrLeftMidDatas[id].Style != style)
			{
				id = Random.Range(0, m_arrLeftMidDatas.Length);
			}
			m_iLastLeftMidID = id;
			// The object comes from the object pool at pos with zero rotation; the wrapper keeps
			// the building's length from static data.
			GameObject newObj = ObjectPoolManager.instance.InstantiateObject(m_arrLeftMidDatas[id].ResourceID, pos, Vector3.zero, null, false);
			return new MapMidBuilding(newObj, m_arrLeftMidDatas[id].Length);
		}

		public MapMidBuilding GetNewMidRight(int style, Vector3 pos)
		{
			//该风格只有一个建筑时可以重复使用
			int last = System.Array.FindAll(m_arrRightMidDatas, d => d.Style == style).Length > 1 ? m_iLastRightMidID : -1;
			// Same selection as GetNewMidLeft, using the right-side list and its own last index.
			int id = Random.Range(0, m_arrRightMidDatas.Length);
			while (id == last || m_arrRightMidDatas[id].Style != style)
			{
				id = Random.Range(0, m_arrRightMidDatas.Length);
			}
			m_iLastRightMidID = id;
			GameObject newObj = ObjectPoolManager.instance.InstantiateObject(m_arrRightMidDatas[id].ResourceID, pos, Vector3.zero, null, false);
			return new MapMidBuilding(newObj, m_arrRightMidDatas[id].Length);
		}


		//Get an SingleSceneMap by id
		public SingleSceneMap GetSingleSceneMap(uint id)
		{
			// Live maps are searched first, then maps created this frame that are still pending,
			// so a just-created ID resolves before the next OnUpdate; returns null if neither has
			// it.
			if (m_dicSceneMaps.ContainsKey(id))
				return m_dicSceneMaps[id];
			else
			{
				//try to find in the need add list
				for (int i = 0; i < m_lstNeedAddMap.Count; i++)
				{
					if (m_lstNeedAddMap[i].GetSceneMapID() == id)
						return m_lstNeedAddMap[i];
				}
				return null;
			}
		}

		//Change to the target sceneMap by id
		//and call portal entering
		public void ChangeMainSceneMap(uint id, SinglePortal portal, uint skyBoxID)
		{
			// Returns early when already on this map. The main ID is updated before RemoveSceneMap
			// because that method refuses to remove the current main map.
			if (m_dwMainSceneMapID == id)
				return;
			Debug.AssertFormat(m_dicSceneMaps.ContainsKey(id),
							   "don't contain {0} SceneMap!", id);
			GameManager.instance.PortalEnter(portal.GetEntrance(), portal.GetDestination(), skyBoxID);
			uint lastId = m_dwMainSceneMapID;
			m_dwMainSceneMapID = id;
			RemoveSceneMap(lastId);
		}

		public SingleSceneMap GetCurrentSceneMap()
		{
			return GetSingleSceneMap(m_dwMainSceneMapID);
		}

		private Track GetIdleTrack()
		{
			for (int i = 0; i < m_lstTracks.Count; i++)
			{
				// Returns the first track whose state is false, or null when all are in use.
				if (m_lstTracks[i].GetState() == false)
					return m_lstTracks[i];
			}
			return null;
		}

		//Create a new track
		public uint CreateNewSceneMap(uint branchID, float z)
		{
			Track t = GetIdleTrack();
			//空闲track应该肯定存在
			Debug.Assert(t != null, "no Idle track found!");
			t.SetState(true);
			SingleSceneMap sceneMap = new SingleSceneMap(this, t, z);
			//Init will create the timer to generate prop
			sceneMap.Init(branchID);
			sceneMap.SetSceneMapID(m_dwSceneCount);
			m_lstNeedAddMap.Add(sceneMap);
			// Returns the ID just assigned and then advances the counter, so IDs run 0, 1, 2 and
			// do not collide in the dictionary Add.
			return m_dwSceneCount++;
		}

		//update by GameManager
		public void OnUpdate(uint z, uint speed)
		{
			foreach (KeyValuePair<uint, SingleSceneMap> kvp in m_dicSceneMaps)
			{
				kvp.Value.OnUpdate(z, speed);
			}
			// Removals are applied before additions, and both lists are cleared afterwards.
			for (int i = 0; i < m_lstNeedRemove.Count; i++)
			{
				m_dicSceneMaps.Remove(m_lstNeedRemove[i]);
			}
			for(int i=0;i<m_lstNeedAddMap.Count;i++)
			{
				m_dicSceneMaps.Add(m_lstNeedAddMap[i].GetSceneMapID(), m_lstNeedAddMap[i]);
			}
			m_lstNeedAddMap.Clear();
			m_lstNeedRemove.Clear();

			UpdateCurve();
		}

		private void UpdateCurve()
		{
			CurveMapValue value = GetCurrentSceneMap().GetCurrentMapValue();
			ChangeCurveValue(ref m_fCurveX, value.x, CURVE_X_SPEED);
			ChangeCurveValue(ref m_fCurveY, value.y, CURVE_Y_SPEED);
			gameManager.GetCurveHelper().ChangeCurve(m_fCurveX, m_fCurveY);
		}

		/// <summary>
		/// Moves v toward target by speed*deltaTime and clamps so it never overshoots; e.g. v 0,
		/// target 1, speed 0.5 and deltaTime 0.02 give 0.01. Equal values are left unchanged.
		/// </summary>
		private void ChangeCurveValue(ref float v, float target, float speed)
		{
			if (v < target)
			{
				v += speed * Time.deltaTime;
				if (v > target)
					v = target;
			}
			else if (v > target)
			{
				v -= speed * Time.deltaTime;
				if (v < target)
					v = target;
			}
		}

		//remove the target sceneMap by sceneMapID
		//将不带有障碍物的track回收;带有障碍物的track会通过销毁放回对象池中
		public void RemoveSceneMap(uint sceneID)
		{
			// The main map is never removed. Disposal happens now, but the dictionary entry is
			// only dropped in the removal pass of OnUpdate.
			if (m_dwMainSceneMapID == sceneID)
				return;
			Debug.AssertFormat(m_dicSceneMaps.ContainsKey(sceneID),
							   "cant find {0} SceneMap", sceneID);
			m_dicSceneMaps[sceneID].Dispose();
			m_lstNeedRemove.Add(sceneID);
		}

		public void ResetMonsterTimer()
		{
			foreach (KeyValuePair<uint, SingleSceneMap> kvp in m_dicSceneMaps)
				kvp.Value.ResetMonsterTimer();
		}

		//destroy all of the scenMap,right now
		public void Dispose()
		{
			//回收空闲track
			for (int i = 0; i < m_lstTracks.Count; i++)
				m_lstTracks[i].Dispose();

			// Maps queued for removal were already disposed by RemoveSceneMap, so they are skipped
			// here.
			foreach (KeyValuePair<uint, SingleSceneMap> kvp in m_dicSceneMaps)
			{
				if (!m_lstNeedRemove.Contains(kvp.Key))
					kvp.Value.Dispose();
			}
		}
	}
}
