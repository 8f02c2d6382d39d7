/*
 * Streams the course for one scene map as the player runs. It picks grid sets from a branch's
 * static data (each kept with a chance out of 10000) and turns each set's entries into typed grid
 * blocks placed along local z, keeping a stretch of road cached ahead of the player. OnUpdate is
 * the per-frame driver: it turns the global run distance into map-local z by subtracting the start
 * z, then advances curve values, caches new road and drops passed blocks, activates blocks through
 * Lua show functions, and runs animations, portals and monsters. The nine typed block lists are
 * shared state that the public query and effect methods (bullets, triggers, magnet, boost, walls)
 * scan. Init must run before OnUpdate, and Dispose destroys the blocks, side buildings, portal
 * target maps and the parent GameObject.
 */
namespace ARunGame
{
    using System;
    using System.Collections.Generic;
    using U3DTools.Assets;
    using U3DTools.TimerSystem;
    using U3DTools.Utility;
    using UnityEngine;

    /// <summary>
    /// 单块场景地图
    /// </summary>
    public class SingleSceneMap
    {
        #region 成员变量
        /// <summary>
        /// Road length kept cached ahead during updates: UpdateMap calls CacheNewRoad while
        /// m_dwMapLength is below this value.
        /// </summary>
        private const uint CACHED_ROAD_LENGTH = 400;
        /// <summary>
        /// Starting value of m_dwOffset, so Init fills CACHED_ROAD_LENGTH plus this amount (400 +
        /// 315 = 715 units) before the first update.
        /// </summary>
        private const uint PRE_INSTANCE_ROAD_LENGTH = 315;
        private const uint DELAY_REMOVE_DISTANCE = 60;
        private const uint MID_BUILDING_GAMEOBJECT_CACHE_COUNT = 5;
        /// <summary>
        /// Each side keeps instantiating mid buildings until the summed length of its live
        /// buildings reaches this value.
        /// </summary>
        private const uint CACHE_MID_BUILDING_LENGTH = 300;
        /// <summary>
        /// Length of one random bottom piece. InitRandomBottom requests len / 35 pieces and spaces
        /// them 35 units apart in z.
        /// </summary>
        private const uint BOTTOM_LENGTH = 35;
        /// <summary>
        /// Only items strictly between the local z and local z + 20 are switched to magnet state.
        /// </summary>
        private const int MAGNET_DISTANCE = 20;

        private uint m_dwSceneMapID;
        private uint m_dwLoadedMapBlockCount = 0;
        /// <summary>
        /// Next index into m_cBranch.GridSets. It resets to 0 when the branch loops or changes.
        /// </summary>
        private int m_iSetIndex = 0;
        /// <summary>
        /// Summed length of the left buildings that are alive. It grows when a building is
        /// instantiated and shrinks when one is destroyed, so it measures the cached stretch, not a
        /// position.
        /// </summary>
        private uint m_dwLeftMidBuildingLength = 0;
        /// <summary>
        /// Local z where the next left building begins. It only grows, so buildings are laid end to
        /// end.
        /// </summary>
        private uint m_dwLeftMidBuildingStart = 0;
        private uint m_dwRightMidBuildingLength = 0;
        private uint m_dwRightMidBuildingStart = 0;
        /// <summary>
        /// Local z where the next cached grid set begins. InitBranch also uses it as the start of
        /// the new branch's curve value.
        /// </summary>
        private uint m_dwTotalLength = 0;
        /// <summary>
        /// Length of road cached ahead of the last processed z. It rises by each cached set's
        /// length and falls by the player's progress in UpdateMap.
        /// </summary>
        private uint m_dwMapLength = 0;
        /// <summary>
        /// Added to the cache target in Init only. UpdateMap adds each frame's progress to it.
        /// </summary>
        private uint m_dwOffset = PRE_INSTANCE_ROAD_LENGTH;

        /// <summary>
        /// Last local z handled by UpdateMap. int.MinValue means none has been handled yet, which
        /// makes the first progress delta 0.
        /// </summary>
        private int m_iCacheZ = int.MinValue;
        /// <summary>
        /// Set when a branch that does not loop and has no exits runs out of grid sets. Once set,
        /// no further road is cached.
        /// </summary>
        private bool m_bIsEnd = false;

        /// <summary>
        /// True while the boss warning is shown. Until the 1.5 s timer clears it, no new warning
        /// starts.
        /// </summary>
        private bool m_bShowBossWarning = false;

        private SingleBranchData m_cBranch;
        private ushort m_wStyleID;
        private uint m_dwSkyboxResourceID;
        private int m_iMidBuildingStyle;

        private List<GridPlane> m_lstPlanes;
        private List<GridObstacle> m_lstObstacles;
        private List<GridItem> m_lstItems;
        private List<GridTrigger> m_lstTriggers;
        private List<GridBottom> m_lstBottoms;
        private List<GridWall> m_lstWalls;
        private List<GridBreakAble> m_lstBreakAble;
        private List<GridPortal> m_lstPortals;
        private List<GridBoss> m_lstBosses;

        private MapManager m_cMapManager;

        private Track m_cTrack;

        private GameObject m_objParent;
        private Transform m_transParent;

        private List<MapMidBuilding> m_lstLeftMidBuilding;
        private List<MapMidBuilding> m_lstRightMidBuilding;

        /// <summary>
        /// Curve parameters ordered by start z. Index 0 is the current value. InitBranch appends
        /// one for each branch entered, and UpdateCurveValue drops the front value once the next
        /// one starts.
        /// </summary>
        private List<CurveMapValue> m_lstCurveValues = new List<CurveMapValue>();
        private CurveSystem.CurveSystem m_cCurveSystem = new CurveSystem.CurveSystem();

        /// <summary>
        /// Global z at which this map begins. Subtracting it turns global run distances into the
        /// local z that all grid blocks use.
        /// </summary>
        private readonly float m_fStartZ;
        /// <summary>
        /// Taken from the track's original point in Init. It anchors the first curve object, the
        /// mid buildings and portal entrances, and it is added to wall heights.
        /// </summary>
        private Vector3 m_v3StartPoint;// 平面启示点（除开弯去掉的起始点偏移）
        #endregion
        #region 公有方法
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mapManager">地图管理器</param>
        /// <param name="tack">跑道控制器</param>
        public SingleSceneMap(MapManager mapManager, Track tack, float z)
        {
            // The constructor only creates empty containers and the parent object. Nothing is
            // cached until Init.
            m_lstLeftMidBuilding = new List<MapMidBuilding>();
            m_lstRightMidBuilding = new List<MapMidBuilding>();

            m_lstPlanes = new List<GridPlane>();
            m_lstObstacles = new List<GridObstacle>();
            m_lstItems = new List<GridItem>();
            m_lstTriggers = new List<GridTrigger>();
            m_lstBottoms = new List<GridBottom>();
            m_lstWalls = new List<GridWall>();
            m_lstBreakAble = new List<GridBreakAble>();
            m_lstPortals = new List<GridPortal>();
            m_lstBosses = new List<GridBoss>();

            m_cMapManager = mapManager;
            m_cTrack = tack;
            
            m_fStartZ = z;
            // The parent is named after the start z. All pooled grid objects and curve objects are
            // parented to it, so destroying it in Dispose removes them together.
            m_objParent = new GameObject(string.Format("Map_{0}", z));
            m_transParent = m_objParent.transform;
        }

        public CurveSystem.CurveSystem GetCurveSystem()
        {
            return m_cCurveSystem;
        }

        public float GetStartZ()
        {
            return m_fStartZ;
        }

        public void SetSceneMapID(uint id)
        {
            m_dwSceneMapID = id;
        }

        public uint GetSceneMapID()
        {
            return m_dwSceneMapID;
        }

        public uint GetSkyBoxID()
        {
            return m_dwSkyboxResourceID;
        }
        /// <summary>
        /// 返回本段地图的起始点
        /// </summary>
        /// <returns></returns>
        public Vector3 GetTrackEntrance()
        {
            // Reads the track's current original point live rather than the m_v3StartPoint cached
            // in Init.
            return m_cTrack.GetOriginalPoint();
        }

        public Track GetTrack()
        {
            return m_cTrack;
        }

        /// <summary>
        /// 获取BOSS的状态
        /// </summary>
        /// <returns></returns>
        public bool GetBossState()
        {
            // True if any boss is instantiated, active and alive. SetInitedObjectState passes this
            // result to show functions when the scene id is nonzero.
            for (int i=0; i<m_lstBosses.Count; i++)
            {
                if (m_lstBosses[i].GetInitState() && m_lstBosses[i].State && m_lstBosses[i].IsAlive())
                    return true;
            }
            return false;
        }

        public CurveMapValue GetCurrentMapValue()
        {
            // Init must have run first, because InitBranch adds the first value. Indexing an empty
            // list throws.
            return m_lstCurveValues[0];
        }
        #endregion

        #region 初始化
        public void Init(uint branchID)
        {
            // The start point must be read before InitMids and CacheNewRoad, which position
            // buildings and the first curve object from it.
            m_v3StartPoint = m_cTrack.GetOriginalPoint();
            InitBranch(branchID);
            m_wStyleID = m_cBranch.StyleID;
            m_dwSkyboxResourceID = m_cBranch.SkyboxResourceID;
            m_iMidBuildingStyle = m_cBranch.MidBuildingStyle;

            // Side buildings exist only in infinity mode. UpdateMap applies the same check before
            // UpdateMids.
            if (m_cMapManager.GetIsInfinity()) 
                InitMids();
            
            // Caches until 715 units lie ahead or the branch ends. For example, sets of length 100
            // give 8 sets, because 700 is still below 715 and 800 is not.
            while (!m_bIsEnd && m_dwMapLength < CACHED_ROAD_LENGTH + m_dwOffset)
                CacheNewRoad();
        }

        private void InitBranch(uint id)
        {
            // Switches to the given branch and restarts its set index. The new curve value starts
            // at m_dwTotalLength, so the curvature changes where the branch's first set will be
            // placed.
            m_cBranch = StaticDataManager.instance.branchsData.GetValue(id);
            m_iSetIndex = 0;

            CurveMapValue value = new CurveMapValue();
            value.start = m_dwTotalLength;
            // CurveX and CurveY are stored in ten-thousandths, so a stored 25 becomes 0.0025.
            value.x = m_cBranch.CurveX * 0.0001f;
            value.y = m_cBranch.CurveY * 0.0001f;
            m_lstCurveValues.Add(value);
        }

        protected virtual void InitMids()
        {
            InstantiateLeftMid();
            InstantiateRightMid();
        }

        private void InstantiateLeftMid()
        {
            // Each building starts where the previous one ended, at the start point plus its z.
            // For example, buildings 120 long are placed at 0, 120 and 240, which stops the loop
            // at a length of 360.
            while (m_dwLeftMidBuildingLength < CACHE_MID_BUILDING_LENGTH)
            {
                Vector3 offset = m_v3StartPoint + new Vector3(0, 0, m_dwLeftMidBuildingStart);
                MapMidBuilding mid = m_cMapManager.GetNewMidLeft(m_iMidBuildingStyle, offset);
                mid.Init(m_dwLeftMidBuildingStart);
                m_dwLeftMidBuildingLength += mid.GetLength();
                m_dwLeftMidBuildingStart += mid.GetLength();
                m_lstLeftMidBuilding.Add(mid);
            }
        }

        private void InstantiateRightMid()
        {
            while (m_dwRightMidBuildingLength < CACHE_MID_BUILDING_LENGTH)
            {
                Vector3 offset = m_v3StartPoint + new Vector3(0, 0, m_dwRightMidBuildingStart);
                MapMidBuilding mid = m_cMapManager.GetNewMidRight(m_iMidBuildingStyle, offset);
                mid.Init(m_dwRightMidBuildingStart);
                m_dwRightMidBuildingLength += mid.GetLength();
                m_dwRightMidBuildingStart += mid.GetLength();
                m_lstRightMidBuilding.Add(mid);
            }
        }
        #endregion

        #region 更新
        protected virtual void UpdateMids(int z)
        {
            // Refills first, then removes buildings whose end is more than 20 units behind z.
            // Removal lowers the tracked length, so the next call adds buildings at the far end.
            InstantiateLeftMid();
            InstantiateRightMid();

            // The loop runs backwards so that RemoveAt does not shift unvisited entries. The
            // length is read before RemoveAt drops the building.
            for (int i = m_lstLeftMidBuilding.Count - 1; i >= 0; i--)
            {
                if (m_lstLeftMidBuilding[i].GetEnd() + 20 < z)
                {
                    m_lstLeftMidBuilding[i].Destroy();
                    m_dwLeftMidBuildingLength -= m_lstLeftMidBuilding[i].GetLength();
                    m_lstLeftMidBuilding.RemoveAt(i);
                }
            }

            for (int i = m_lstRightMidBuilding.Count - 1; i >= 0; i--)
            {
                if (m_lstRightMidBuilding[i].GetEnd() + 20 < z)
                {
                    m_lstRightMidBuilding[i].Destroy();
                    m_dwRightMidBuildingLength -= m_lstRightMidBuilding[i].GetLength();
                    m_lstRightMidBuilding.RemoveAt(i);
                }
            }
        }

        private void InstantiateGridObjects()
        {
            for (int i = 0; i < m_lstPlanes.Count; i++)
                InstantiateGridObjects(m_lstPlanes[i]);
            for (int i = 0; i < m_lstItems.Count; i++)
                InstantiateGridObjects(m_lstItems[i]);
            for (int i = 0; i < m_lstObstacles.Count; i++)
                InstantiateGridObjects(m_lstObstacles[i]);
            for (int i = 0; i < m_lstTriggers.Count; i++)
                InstantiateGridObjects(m_lstTriggers[i]);
            for (int i = 0; i < m_lstBottoms.Count; i++)
                InstantiateGridObjects(m_lstBottoms[i]);
            for (int i = 0; i < m_lstWalls.Count; i++)
                InstantiateGridObjects(m_lstWalls[i]);
            for (int i = 0; i < m_lstBreakAble.Count; i++)
                InstantiateGridObjects(m_lstBreakAble[i]);
            for (int i = 0; i < m_lstPortals.Count; i++)
                InstantiateGridObjects(m_lstPortals[i]);
            for (int i = 0; i < m_lstBosses.Count; i++)
                InstantiateGridObjects(m_lstBosses[i]);
        }

        protected virtual void InstantiateGridObjects(GridBlockBase p)
        {
            // Instantiation is lazy and happens only once per block. SetInitedObjectState and
            // GetNeedTriggerList call this method for blocks not yet created.
            if (p.GetInitState())
                return;
            // Takes a pooled object at the block's grid position and rotation under the map
            // parent, then binds it to the block through Init.
            GameObject go = ObjectPoolManager.instance.InstantiateObject(p.resourceID, p.gridPos, 
                p.gridRotation.eulerAngles,m_transParent, false);
            p.Init(go);
        }
        /// <summary>
        /// 缓存一段新的路
        /// </summary>
        private void CacheNewRoad()
        {
            // Walks the branch's sets in order and accepts each with chance m_wProbability out of
            // 10000. Range(0, 10001) returns 0..10000 inclusive, so a probability of 10000 always
            // passes.
            uint setID;
            SingleMapGridData data;
            while (true)
            {
                if (m_iSetIndex >= m_cBranch.GridSetCount)
                {
                    // At the end of the set list, a looping branch restarts at index 0. Otherwise
                    // an exit branch is chosen, and with no exits the map ends.
                    if (m_cBranch.IsLoop)
                    {
                        m_iSetIndex = 0;
                    }
                    else if (m_cBranch.ExitCount > 0)
                    {
                        // Exits are tried from the first, wrapping around, each accepted with its
                        // own chance. The first accepted exit becomes the branch, and its set
                        // index is 0 when the next line reads it.
                        int start = 0;
                        while (true)
                        {
                            if (start >= m_cBranch.ExitCount)
                                start = 0;
                            BranchExit exit = m_cBranch.Exits[start++];
                            if (UnityEngine.Random.Range(0, 10001) <= exit.m_wProbability)
                            {
                                InitBranch(exit.m_dwExitID);
                                break;
                            }
                        }
                    }
                    else
                    {
                        m_bIsEnd = true;
                        return;
                    }
                }
                // The index advances even when a set is rejected, so a rejected set is skipped for
                // this pass through the list.
                BranchGridSet temp = m_cBranch.GridSets[m_iSetIndex++];
                if (UnityEngine.Random.Range(0, 10001) <= temp.m_wProbability)
                {
                    setID = temp.m_dwSetID;
                    break;
                }
            }
            data = StaticDataManager.instance.mapGridsData.GetValue(setID);
            InitCurveObject(data);
            // The set is placed at the current total length. Its entries' coordinates are added to
            // this z offset.
            InitGridMapData(setID, new Vector3(0, 0, m_dwTotalLength));
            
            if (m_cMapManager.GetIsInfinity()) 
                InitRandomBottom(data.Length, new Vector3(0, 0, m_dwTotalLength));

            // Both counters grow by the set's length. m_dwMapLength is the road left ahead, while
            // m_dwTotalLength is where the next set will start.
            m_dwMapLength += data.Length;
            m_dwTotalLength += data.Length;

            m_dwLoadedMapBlockCount++;
        }

        private void InitCurveObject(SingleMapGridData data)
        {
            // Chains Bezier lines: each new curve object is placed at the previous line's end
            // point and rotation, and the first one at the start point with no rotation.
            CurveSystem.CurveControlPoint endPoint = m_cCurveSystem.GetEndPoint();
            GameObject curveObj;
            // A curve id of 0 loads the resource named test_curve instead of an asset by id.
            if (data.CureveID == 0)
                curveObj = Resources.Load<GameObject>("test_curve");
            else
                curveObj = AssetsManager.instance.LoadAsset<GameObject>(data.CureveID);

            GameObject game = GameObject.Instantiate(curveObj);
            game.transform.SetParent(m_transParent);
            if (endPoint != null)
            {
                game.transform.position = endPoint.position;
                game.transform.rotation = endPoint.rotation;
            }
            else
            {
                game.transform.position = m_v3StartPoint;
                game.transform.rotation = Quaternion.identity;
            }
            CurveSystem.BezierLine line = game.GetComponent<CurveSystem.BezierLine>();
            // The line is registered with the set's length, matching the z span that the set's
            // road covers.
            m_cCurveSystem.AddLine(line, data.Length);
        }

        private void InitRandomBottom(ushort len, Vector3 offset)
        {
            RandomBottomSet set = new RandomBottomSet();
            // The Lua function GetSetBottom receives the piece count len / BOTTOM_LENGTH in
            // integer division (a 100-long set gives 2) and the set object. The loop then reads
            // Count, lstY and lstType from that set.
            LuaManagerHelper.instance.CallLuaFunc.Invoke("GetSetBottom", new object[2] { len / BOTTOM_LENGTH, set });
            for (int curObj = 0; curObj < set.Count; curObj++)
            {
                GridBottom bottom = new GridBottom(this);
                bottom.SetGrid(offset.x, offset.y + set.lstY[curObj], offset.z + BOTTOM_LENGTH * curObj);
                // Length is given in ten-thousandths (35 × 10000), the scale that the rest of this
                // class reads back with × 0.0001.
                bottom.SetLength(BOTTOM_LENGTH * 10000);
                bottom.SetType(set.lstType[curObj]);
                bottom.SetResoureceID(StaticDataManager.instance.gridStylesData.GetResourceIDByType(set.lstType[curObj], m_wStyleID));
                // Random bottoms always use show parameter 0 and get no animation table.
                bottom.SetShowFunc(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetShowTable", new object[1] { 0 }));
                bottom.ShowAnimateTable(null);

                m_lstBottoms.Add(bottom);
            }
        }

        private void InitGridMapData(uint SetID, Vector3 offset)
        {
            // Each entry is skipped if its type is None, and is otherwise kept with chance
            // Probability out of 10000. Kept entries are built and appended to the list for their
            // type.
            GridObjectSetsData sets = StaticDataManager.instance.gridSets[SetID];
            uint[] gridIDs = sets.GetIDs();
            for (int curObj = 0; curObj < gridIDs.Length; curObj++)
            {
                SingleGridObjectSet gridObject = sets.GetValue(gridIDs[curObj]);
                if (gridObject.GridObjectType == eGridObjectType.eGridObjectType_None)
                    continue;
                if (UnityEngine.Random.Range(0, 10001) > gridObject.Probability)
                    continue;
                switch (gridObject.GridObjectType)
                {
                    case eGridObjectType.eGridObjectType_Plane:
                        GridPlane plane = new GridPlane(this);
                        InitSingleGridObject(gridObject, plane, offset);
                        m_lstPlanes.Add(plane);
                        break;
                    case eGridObjectType.eGridObjectType_Obstacle:
                        GridObstacle obstacle = new GridObstacle(this);
                        InitSingleGridObject(gridObject, obstacle, offset);
                        m_lstObstacles.Add(obstacle);
                        break;
                    case eGridObjectType.eGridObjectType_Item:
                        GridItem item = new GridItem(this);
                        InitSingleGridObject(gridObject, item, offset);
                        item.SetItemType(gridObject.Type);
                        // Coins created while double gold is on are converted at once, so newly
                        // cached coins match those already on the map.
                        if (m_cMapManager.GetDoubleGoldState())
                            SetDoubleGold(item, true);
                        m_lstItems.Add(item);                        
                        break;
                    case eGridObjectType.eGridObjectType_Trigger:
                        GridTrigger trigger = new GridTrigger(this);
                        InitSingleGridObject(gridObject, trigger, offset);
                        m_lstTriggers.Add(trigger);
                        break;
                    case eGridObjectType.eGridObjectType_Wall:
                        GridWall wall = new GridWall(this);
                        InitSingleGridObject(gridObject, wall, offset);
                        m_lstWalls.Add(wall);
                        break;
                    case eGridObjectType.eGridObjectType_Bottom:
                        GridBottom bottom = new GridBottom(this);
                        InitSingleGridObject(gridObject, bottom, offset);
                        m_lstBottoms.Add(bottom);
                        break;
                    case eGridObjectType.eGridObjectType_Portal:
                        GridPortal portal = new GridPortal(this);
                        InitSingleGridObject(gridObject, portal, offset);
                        // The portal's target branch is taken from the manager when the portal is
                        // cached. The target map itself is created only when the portal activates.
                        portal.SetBranchID(m_cMapManager.GetPortalTargetID());
                        m_lstPortals.Add(portal);
                        break;
                    case eGridObjectType.eGridObjectType_BreakAble:
                        GridBreakAble breakTarget = new GridBreakAble(this);
                        InitSingleGridObject(gridObject, breakTarget, offset);
                        InitTargetAbleObject(gridObject, breakTarget);
                        breakTarget.SetGroup(gridObject.Group);
                        breakTarget.SetTriggerCount(gridObject.TriggerCount);
                        m_lstBreakAble.Add(breakTarget);
                        break;
                    case eGridObjectType.eGridObjectType_Boss:
                        GridBoss boss = new GridBoss(this);
                        InitSingleGridObject(gridObject, boss, offset);
                        InitTargetAbleObject(gridObject, boss);
                        m_lstBosses.Add(boss);
                        break;
                    // Nested sets recurse with this entry's scaled X/Y/Z added to the offset, so
                    // nested blocks are placed relative to the parent entry.
                    case eGridObjectType.eGridObjectType_ObjectSet:
                        Vector3 newOffset = new Vector3(offset.x, offset.y, offset.z);
                        newOffset.x += gridObject.X * 0.0001f;
                        newOffset.y += gridObject.Y * 0.0001f;
                        newOffset.z += gridObject.Z * 0.0001f;
                        InitGridMapData(gridObject.SetID, newOffset);
                        break;
                }
            }
        }

        private void InitTargetAbleObject(SingleGridObjectSet gridObject, GridTargetAble ta)
        {
            ta.SetUnderAttackEffect(gridObject.InjuredEffect);
            ta.SetDeathEffect(gridObject.DeathEffect);
            ta.SetAttack(gridObject.Attack);
            ta.InitHP(gridObject.HP);

            // An AI parameter of 0 means the block gets no AI table and no death summon.
            if (gridObject.GetAIParam != 0)
            {
                ta.SetAITable(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetAITable", new object[1] { gridObject.GetAIParam }));
                uint summonID = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetSummonData", new object[1] { gridObject.GetAIParam }));
                ta.SetDeathSummon(summonID);
            }
        }

        private void InitSingleGridObject(SingleGridObjectSet gridObject, GridBlockBase p, Vector3 offset)
        {
            // Stored coordinates are in ten-thousandths and are added to the offset. For example,
            // Z = 125000 with offset z 400 gives 412.5. Length is stored unscaled, and readers
            // multiply it by 0.0001.
            float x = gridObject.X * 0.0001f + offset.x;
            float y = gridObject.Y * 0.0001f + offset.y;
            float z = gridObject.Z * 0.0001f + offset.z;
            p.SetLength(gridObject.Length);
            p.SetGrid(x, y, z);
            p.SetType(gridObject.Type);
            p.SetResoureceID(StaticDataManager.instance.gridStylesData.GetResourceIDByType(gridObject.Type, m_wStyleID));
            p.SetTriggerGroup(gridObject.TriggerGroup);
            p.SetTriggerType(gridObject.TriggerObjectType);
            p.SetShowLuaParam(gridObject.ShowParam);
            p.SetAnimateLuaParam(gridObject.AnimateParam);
            // The show function is always set from GetShowTable. The animation table is set only
            // when the animate parameter is nonzero, and null otherwise.
            p.SetShowFunc(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetShowTable", new object[1] { gridObject.GetShowParam }));
            if (gridObject.GetAnimateParam!=0)
                p.ShowAnimateTable(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetAnimationTable", new object[1] { gridObject.GetAnimateParam }));
            else
                p.ShowAnimateTable(null);
        }
        #endregion

        #region 生命周期方法
        public void OnUpdate(uint z, uint speed)
        {
            // Converts the global z to local z. For example, z 1250 on a map starting at 1000
            // gives 250.
            int intZ = (int)z - (int)m_fStartZ;
            // The curve value is updated first, then road caching, removal and activation, then
            // animations, portals and monsters. Old curve lines are deleted last, at the same
            // local z.
            UpdateCurveValue(intZ);
            UpdateMap(intZ, speed);
            UpdateActivedObject();
            UpdatePortal();
            UpdateMonster(intZ);
            m_cCurveSystem.DeleteOldLine(intZ);
        }

        private void UpdateCurveValue(int t)
        {
            // At least one value is always kept. The front value is dropped once t reaches the
            // second value's start, and at most one value is dropped per call.
            if (m_lstCurveValues.Count>1)
            {
                if (t >= m_lstCurveValues[1].start)
                    m_lstCurveValues.RemoveAt(0);
            }
        }

        /// <summary>
        /// 检查传送门状态
        /// </summary>
        private void UpdatePortal()
        {
            // Only instantiated, active portals that are not animating are handled.
            for (int i = 0; i < m_lstPortals.Count; i++)
            {
                if (!m_lstPortals[i].GetInitState())
                    continue;
                if (!m_lstPortals[i].State)
                    continue;
                if (m_lstPortals[i].animateState)
                    continue;
                // Moves the target map's camera to where the main camera appears through the
                // portal and matches its aspect ratio, so the portal's render texture follows the
                // view.
                Camera cam = m_cMapManager.GetSingleSceneMap(m_lstPortals[i].GetTargetMapID()).GetTrack().GetCamera();
                cam.transform.position = m_lstPortals[i].GetPortal().TransCameraPosition(GameManager.instance.GetCameraPos());
                cam.aspect = GameManager.instance.GetCameraAspect();
                // When the portal's bounds meet the player's collider, the target camera is turned
                // off and the target map becomes the main scene map. The early return stops portal
                // handling for this frame.
                if (m_lstPortals[i].GetCollider().bounds.Intersects(GameManager.instance.playerControl.CharacterControl.GetCollider()))
                {
                    m_cMapManager.GetSingleSceneMap(m_lstPortals[i].GetTargetMapID()).GetTrack().DeactiveCamera();
                    m_cMapManager.ChangeMainSceneMap(m_lstPortals[i].GetTargetMapID(), m_lstPortals[i].GetPortal(),
                        m_cMapManager.GetSingleSceneMap(m_lstPortals[i].GetTargetMapID()).GetSkyBoxID());
                    return;
                }
            }
        }

        /// <summary>
        /// 更新地图
        /// </summary>
        /// <param name="t">位移距离</param>
        /// <param name="speed">角色速度</param>
        private void UpdateMap(int t, uint speed)
        {
            // Frames where local z has not advanced do nothing. The first call gets a delta of 0.
            // For example, a cached z of 250 and a t of 262 give a delta of 12, so the cached
            // length ahead drops by 12.
            if (t <= m_iCacheZ)
                return;
            uint deltaZ = (uint)(m_iCacheZ == int.MinValue ? 0 : t - m_iCacheZ);
            m_iCacheZ = t;

            m_dwMapLength -= deltaZ;
            m_dwOffset += deltaZ;

            // Passed blocks are removed before new road is cached. Newly cached blocks can then be
            // activated in the same call.
            RemoveOldObject(t);
            while (!m_bIsEnd && m_dwMapLength < CACHED_ROAD_LENGTH)
                CacheNewRoad();
            SetInitedObjectState(t, speed);
            if (m_cMapManager.GetIsInfinity())
                UpdateMids(t);
        }

        /// <summary>
        /// 更新怪物
        /// </summary>
        /// <param name="t"></param>
        private void UpdateMonster(int t)
        {
            // Breakable monsters are updated only while still ahead of t, through the checks in
            // UpdateSingleMonster.
            for (int i = 0; i < m_lstBreakAble.Count; i++)
                UpdateSingleMonster(t, m_lstBreakAble[i]);
            for (int i=0; i<m_lstBosses.Count; i++)
            {
                if (!m_lstBosses[i].GetInitState())
                    continue;
                if (!m_lstBosses[i].State)
                    continue;
                if (m_lstBosses[i].animateState)
                    continue;
                // A live boss moves with the player. Every active, non-animating boss still gets
                // its monster update, including dead ones.
                if (m_lstBosses[i].IsAlive())
                    BossAutoMove(m_lstBosses[i]);
                m_lstBosses[i].GetMonsterControl().OnUpdate();
            }
        }

        /// <summary>
        /// BOSS自动移动
        /// </summary>
        private void BossAutoMove(GridBlockBase p)
        {
            // Advances the boss's grid z by the player's speed times the frame time so that it
            // keeps pace, then writes the grid position straight to the transform.
            p.SetGrid(p.x, p.y, p.z + m_cMapManager.gameManager.playerControl.GetRealSpeed() * Time.deltaTime);
            p.GetTrans().position = p.gridPos;
        }

        private bool UpdateSingleMonster(int t, GridTargetAble mon)
        {
            // An update runs only for a monster that is instantiated, active, not animating and
            // strictly ahead of t.
            if (!mon.GetInitState())
                return false;
            if (!mon.State)
                return false;
            if (mon.animateState)
                return false;
            if (mon.z <= t)
                return false;
            mon.GetMonsterControl().OnUpdate();
            return true;
        }

        private void UpdateActivedSingleList<T>(List<T> lst) where T : GridBlockBase
        {
            for (int curObj = 0; curObj < lst.Count; curObj++)
                UpdateActivedObject(lst[curObj]);
        }

        /// <summary>
        /// 更新比较耗性能的显示状态物品
        /// </summary>
        private void UpdateActivedObject()
        {
            UpdateActivedSingleList(m_lstPlanes);
            UpdateActivedSingleList(m_lstItems);
            UpdateActivedSingleList(m_lstObstacles);
            UpdateActivedSingleList(m_lstTriggers);
            UpdateActivedSingleList(m_lstBottoms);
            UpdateActivedSingleList(m_lstWalls);
            UpdateActivedSingleList(m_lstBreakAble);
            UpdateActivedSingleList(m_lstPortals);
            UpdateActivedSingleList(m_lstBosses);
        }

        private void UpdateActivedObject(GridBlockBase p)
        {
            // Only active blocks whose animation is running are updated.
            if (!p.GetInitState())
                return;
            if (!p.State)
                return;
            if (!p.hasAnimate)
                return;
            if (!p.animateState)
                return;
            // The delegate reports whether the animation finished. Clearing animateState then lets
            // the portal, monster and magnet logic, which skip animating blocks, handle the block.
            bool isComplete = AnimateAbleHelper.instance.CallAnimateUpdateDelegate(p.animateTable, p.animateUpdateFunc, p.GetTrans(), p.animateLuaParam);
            if (isComplete)
                p.SetAnimateState(false);
        }

        private void SetInitedSingleList<T>(List<T> lst, int z, uint speed) where T : GridBlockBase
        {
            // Activates each block for which the show check returns true.
            for (int curObj = 0; curObj < lst.Count; curObj++)
                if (SetInitedObjectState(lst[curObj], z, speed))
                    ActiveSingleObject(lst[curObj]);
        }

        private void SetInitedSingleList(List<GridPortal> lst, int z, uint speed)
        {
            for (int curObj = 0; curObj < lst.Count; curObj++)
            {
                if (SetInitedObjectState(lst[curObj], z, speed))
                {
                    // An activated portal also gets its target map, camera and image.
                    ActiveSingleObject(lst[curObj]);
                    ActiveSinglePortal(lst[curObj]);
                }
            }
        }

        private void SetInitedSingleList(List<GridBoss> lst, int z, uint speed)
        {
            for(int currObj=0; currObj<lst.Count; currObj++)
            {
                // The warning starts when an inactive boss comes within 2.5 s of travel. No new
                // warning starts while the flag is still set from an earlier one.
                if (!this.m_bShowBossWarning && BossWarningCheck(lst[currObj], z, speed))
                    BossEnterAnimate();
                if (SetInitedObjectState(lst[currObj], z, speed))
                    ActiveSingleObject(lst[currObj]);
            }
        }

        /// <summary>
        /// 设置物体初始化状态
        /// </summary>
        /// <param name="z"></param>
        private void SetInitedObjectState(int z, uint speed)
        {
            SetInitedSingleList(m_lstPlanes, z, speed);
            SetInitedSingleList(m_lstItems, z, speed);
            SetInitedSingleList(m_lstObstacles, z, speed);
            SetInitedSingleList(m_lstTriggers, z, speed);
            SetInitedSingleList(m_lstBottoms, z, speed);
            SetInitedSingleList(m_lstWalls, z, speed);
            SetInitedSingleList(m_lstBreakAble, z, speed);
            SetInitedSingleList(m_lstPortals, z, speed);
            SetInitedSingleList(m_lstBosses, z, speed);
        }

        /// <summary>
        /// 激活传送门相关设置
        /// </summary>
        /// <param name="gridPortal"></param>
        private void ActiveSinglePortal(GridPortal gridPortal)
        {
            // Creates a scene map for the portal's branch at global z (the portal's local z plus
            // this map's start z). The returned id becomes the portal's target.
            uint cur = m_cMapManager.CreateNewSceneMap(gridPortal.GetBranchID(), gridPortal.z + m_fStartZ);
            gridPortal.SetTargetMapID(cur);
            SinglePortal portal = new SinglePortal();
            Track track = m_cMapManager.GetSingleSceneMap(cur).GetTrack();
            // The entrance is the portal's local position offset by this map's start point. The
            // destination is the new map's track entrance.
            portal.SetEntrance(m_v3StartPoint + new Vector3(gridPortal.x, gridPortal.y, gridPortal.z));
            portal.SetDestination(m_cMapManager.GetSingleSceneMap(cur).GetTrackEntrance());
            track.ChangeSkyBox(m_cMapManager.GetSingleSceneMap(cur).GetSkyBoxID());
            // The target track's camera renders into a texture that becomes the portal image.
            // UpdatePortal then keeps that camera aligned with the main view.
            track.ActiveCamera();
            gridPortal.SetPortalImage(track.GetRenderTexture());
            gridPortal.SetPortal(portal);
        }

        /// <summary>
        /// 检查BOSS是否第一次被激活
        /// 距离角色大概2.5s内
        /// </summary>
        private bool BossWarningCheck(GridBoss p, int z, uint speed)
        {
            // Applies only to instantiated, inactive bosses that are either outside trigger groups
            // or of the Hide trigger type, and that lie ahead of z.
            if (!p.GetInitState())
                return false;
            if (p.State == true)
                return false;
            if (p.GetTriggerGroup() != 0 && p.GetTriggerType() != eTriggerObjectType.eTriggerObjectType_Hide)
                return false;
            if (p.z < z)
                return false;
            // Distance ahead is compared with 2.5 s of travel. For example, at speed 20 the
            // warning fires when the boss is 0 to 50 units ahead.
            return (p.z - z) <= speed * 2.5f;
        }

        /// <summary>
        /// 检查是否允许加载物品状态
        /// </summary>
        /// <param name="p"></param>
        /// <param name="z"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        private bool SetInitedObjectState(GridBlockBase p, int z, uint speed)
        {
            // Blocks already active are skipped. Blocks in a Show trigger group wait for
            // TriggerObjects. Blocks behind z are skipped.
            if (p.State == true)
                return false;
            if (p.GetTriggerGroup() != 0 && p.GetTriggerType()!= eTriggerObjectType.eTriggerObjectType_Hide)
                return false;
            if (p.z < z)
                return false;
            // The object is instantiated before the show check, so it exists even while the show
            // function still declines to show it.
            if(!p.GetInitState())
                InstantiateGridObjects(p);
            // The Lua show delegate receives the distance ahead, the speed, the block's show
            // parameter, the style and a boss flag. The flag is true only in a nonzero scene with
            // a live boss.
            bool result = AnimateAbleHelper.instance.CallShowFuncDelegate(
                p.showLuaFunc, p.z - z, speed, p.showLuaParam, m_wStyleID, m_cMapManager.GetSceneID()!=0 && GetBossState());
            if (!result)
                return false;
            return true;
        }

        /// <summary>
        /// 激活单个物体
        /// </summary>
        /// <param name="p"></param>
        private void ActiveSingleObject(GridBlockBase p)
        {
            // Marks the block active. An animated block also starts its animation, and
            // UpdateActivedObject then drives it each frame until it completes.
            p.SetState(true);

            if (!p.hasAnimate)
                return;

            p.SetAnimateState(true);
            AnimateAbleHelper.instance.CallAnimateDelegate(p.animateTable, p.animateStartFunc, p.GetTrans());
        }

        /// <summary>
        /// BOSS将出现提示动画
        /// </summary>
        private void BossEnterAnimate()
        {
            this.m_bShowBossWarning = true;
            LuaManagerHelper.instance.CallLuaFunc.Invoke("ShowBossMenu", new object[1] { true});
            // A one-shot timer hides the boss menu after 1.5 s and clears the flag, allowing a
            // later warning.
            Timer.instance.CreateTimer(false).OneShot(1.5f, (float f) =>
            {
                this.m_bShowBossWarning = false;
                LuaManagerHelper.instance.CallLuaFunc.Invoke("ShowBossMenu", new object[1] { false });
            });
        }

        private void RemoveSingleOldList<T>(List<T> lst, int z) where T : GridBlockBase
        {
            // The loop runs backwards so that RemoveAt does not skip entries.
            for (int curObj = lst.Count - 1; curObj >= 0; curObj--)
                if (RemoveOldObject(lst[curObj], z))
                    lst.RemoveAt(curObj);
        }

        private void RemoveSingleOldList(List<GridPortal> lst, int z)
        {
            for (int curObj = lst.Count - 1; curObj >= 0; curObj--)
            {
                if (RemoveOldObject(lst[curObj], z))
                {
                    // uint.MaxValue means no target map was assigned. Otherwise the portal's
                    // target scene map is removed together with the portal.
                    uint id = lst[curObj].GetTargetMapID();
                    if (id != uint.MaxValue)
                        m_cMapManager.RemoveSceneMap(id);
                    lst.RemoveAt(curObj);
                }
            }
        }

        /// <summary>
        /// 删除路过的物体
        /// </summary>
        /// <param name="z"></param>
        private void RemoveOldObject(int z)
        {
            RemoveSingleOldList(m_lstPlanes, z);
            RemoveSingleOldList(m_lstObstacles, z);
            RemoveSingleOldList(m_lstItems, z);
            RemoveSingleOldList(m_lstTriggers, z);
            RemoveSingleOldList(m_lstBottoms, z);
            RemoveSingleOldList(m_lstWalls, z);
            RemoveSingleOldList(m_lstBreakAble, z);
            RemoveSingleOldList(m_lstPortals, z);
            RemoveSingleOldList(m_lstBosses, z);
        }

        /// <summary>
        /// 移除物体并回收
        /// </summary>
        /// <param name="p"></param>
        /// <param name="z"></param>
        private bool RemoveOldObject(GridBlockBase p, int z)
        {
            // Blocks never instantiated are not removed and stay in their lists.
            if (!p.GetInitState())
                return false;

            // A block is destroyed once its end (z + length / 10000) is at least 10 units behind.
            // For example, z 100 with length 200000 ends at 120 and goes once local z reaches 130.
            if (p.z + p.GetLength() * 0.0001f + 10 > z)
                return false;
            p.Destroy();
            return true;
        }

        /// <summary>
        /// 召唤怪物，或者BOSS入场
        /// </summary>
        /// <param name="setID"></param>
        public void ProgressSummon(uint setID)
        {
            // Places the set at the player's current run distance converted to local z. Its blocks
            // join the lists and are activated by the normal update path.
            Vector3 newOffset = new Vector3(0, 0, m_cMapManager.gameManager.playerControl.GetRunDistance()-m_fStartZ);
            InitGridMapData(setID, newOffset);
        }
        /// <summary>
        /// 检测子弹是否碰撞到物体
        /// </summary>
        /// <param name="bullet"></param>
        /// <returns></returns>
        public GridBlockBase CheckBullet(BulletBase bullet)
        {
            // The lists are checked in the order breakables, bosses, obstacles, planes. The first
            // hit is returned, and null means no hit.
            for (int i = 0; i < m_lstBreakAble.Count; i++)
            {
                if (CheckSingleGridObject(m_lstBreakAble[i], m_lstBreakAble[i].GetCollider(),bullet))
                    return m_lstBreakAble[i];
            }
            for (int i = 0; i < m_lstBosses.Count; i++)
            {
                if (CheckSingleGridObject(m_lstBosses[i], m_lstBosses[i].GetCollider(), bullet))
                    return m_lstBosses[i];
            }
            for (int i = 0; i < m_lstObstacles.Count; i++)
            {
                if (CheckSingleGridObject(m_lstObstacles[i], m_lstObstacles[i].GetCollider(), bullet))
                    return m_lstObstacles[i];
            }
            for (int i=0; i<m_lstPlanes.Count; i++)
            {
                if (CheckSingleGridObject(m_lstPlanes[i], m_lstPlanes[i].GetCollider(), bullet))
                    return m_lstPlanes[i];
            }

            return null;
        }

        private bool CheckSingleGridObject(GridBlockBase p, Collider colllider, BulletBase bullet)
        {
            if (!p.GetInitState())
                return false;
            if (!p.State)
                return false;
            if (colllider == null)
                return false;
            // Only instantiated, active blocks with a collider are tested against the bullet's
            // bounds.
            if (bullet.CheckCollider(colllider.bounds))
                return true;

            return false;
        }

        /// <summary>
        /// 获取可以被攻击物体的数量
        /// </summary>
        /// <param name="z">当前位置</param>
        /// <param name="player">Transform</param>
        /// <returns></returns>
        public GridTargetAble GetAttackTarget(float z, Transform player)
        {
            // Holds the nearest valid target found so far across breakables and bosses.
            // maxDistance holds the smallest distance seen.
            GridTargetAble maxImportance =null;
            float maxDistance = 0;
            float distance;
            for (int curObj=0; curObj<m_lstBreakAble.Count; curObj++)
            {
                if (!CheckAttackTarget(m_lstBreakAble[curObj], player, out distance))
                    continue;
                if (maxImportance == null || distance < maxDistance)
                {
                    maxImportance = m_lstBreakAble[curObj];
                    maxDistance = distance;
                }
            }
            for(int curObj=0; curObj<m_lstBosses.Count; curObj++)
            {
                float bossDistance;
                if (!CheckAttackTarget(m_lstBosses[curObj], player, out bossDistance))
                    continue;
                if (maxImportance == null || bossDistance < maxDistance)
                {
                    maxImportance = m_lstBosses[curObj];
                    maxDistance = bossDistance;
                }
            }
            return maxImportance;
        }

        private bool CheckAttackTarget(GridTargetAble p, Transform player, out float dis)
        {
            dis = 0;

            if (!p.GetInitState())
                return false;
            if (!p.State)
                return false;
            if (!p.IsAlive())
                return false;
            // The target is converted to the player's local space. It must lie 0 to 48 units ahead
            // and inside the cone.
            Vector3 localPosition = player.InverseTransformPoint(p.GetTrans().position);
            if (localPosition.z < 0)
                return false;
            if (localPosition.z > 48)
                return false;
            if (!CheckCone(localPosition))
                return false;

            // The distance is the world distance from the player, not the local z.
            dis = Vector3.Distance(p.GetTrans().position, player.position);
            return true;
        }

        private bool CheckCone(Vector3 pos)
        {
            // The allowed half-width at depth z is tan(70°) × z, about 2.75 × z. At z = 10, |x|
            // and |y| may each reach about 27.5, which makes a square pyramid rather than a
            // circle.
            float radian = Mathf.Tan(70 * Mathf.Deg2Rad) * pos.z;
            if (Mathf.Abs(pos.x) > radian)
                return false;
            if (Mathf.Abs(pos.y) > radian)
                return false;
            return true;
        }

        /// <summary>
        /// 触发物体
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="groupID"></param>
        /// <param name="triggerCount"></param>
        public void TriggerObjects(uint offset, uint groupID, byte triggerCount)
        {
            // Collects blocks in the given map block whose trigger group / 1000 equals groupID,
            // then sorts them by trigger group.
            GetNeedTriggerList(offset, groupID);
            needTriggerList.Sort((GridBlockBase a, GridBlockBase b) => {
                return a.GetTriggerGroup().CompareTo(b.GetTriggerGroup());
            });
            for(int curObj=0; curObj<needTriggerList.Count; curObj++)
            {
                GridBlockBase ac = needTriggerList[curObj];
                // The last three digits of the group act as an index. For example, group 3002 has
                // id 3 and index 2, and fires only when triggerCount is at least 2.
                uint index = ac.GetTriggerGroup() % 1000;
                if (index > triggerCount)
                    continue;
                // Show activates inactive blocks, and portals also get their target map. Hide
                // stops the animation, deactivates the GameObject and calls OnHide on active
                // blocks.
                if (ac.GetTriggerType() == eTriggerObjectType.eTriggerObjectType_Show)
                {
                    if (ac.State)
                        continue;
                    ActiveSingleObject(ac);
                    if (ac is GridPortal)
                        ActiveSinglePortal(ac as GridPortal);
                }
                else if (ac.GetTriggerType() == eTriggerObjectType.eTriggerObjectType_Hide)
                {
                    if (!ac.State)
                        continue;
                    ac.SetAnimateState(false);
                    ac.GetGameObject().SetActive(false);
                    ac.OnHide();
                }
            }

            // The shared list is cleared so the next call starts empty.
            needTriggerList.Clear();
        }

        private List<GridBlockBase> needTriggerList = new List<GridBlockBase>();
        private void GetNeedTriggerList(uint offset, uint groupID)
        {
            for (int i = 0; i < m_lstPlanes.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstPlanes[i]);
            for (int i = 0; i < m_lstItems.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstItems[i]);
            for (int i = 0; i < m_lstObstacles.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstObstacles[i]);
            for (int i = 0; i < m_lstTriggers.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstTriggers[i]);
            for (int i = 0; i < m_lstBottoms.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstBottoms[i]);
            for (int i = 0; i < m_lstWalls.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstWalls[i]);
            for (int i = 0; i < m_lstBreakAble.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstBreakAble[i]);
            for (int i = 0; i < m_lstPortals.Count; i++)
                GetNeedTriggerList(offset, groupID, m_lstPortals[i]);
        }

        private void GetNeedTriggerList(uint offset, uint groupID, GridBlockBase p)
        {
            // Uninstantiated blocks are created here first, so that later show or hide steps have
            // a GameObject to act on.
            if (!p.GetInitState())
                InstantiateGridObjects(p);
            if (p.MapBlockOffset != offset)
                return;
            if (p.GetTriggerGroup() == 0)
                return;
            uint fixID = (p.GetTriggerGroup() / 1000);
            if (groupID == fixID)
                needTriggerList.Add(p);
        }

        /// <summary>
        /// 设置磁铁道具开关
        /// </summary>
        public void SetItemMagnetState(float z)
        {
            // Local z. Only active, non-animating items not yet in magnet state, lying strictly
            // inside the 20-unit window ahead, are switched. Each gets a need time of 1.
            float needZ = z - m_fStartZ;
            for (int i = 0; i < m_lstItems.Count; i++)
            {
                if (!m_lstItems[i].GetInitState())
                    continue;
                if (!m_lstItems[i].State)
                    continue;
                if (m_lstItems[i].animateState)
                    continue;
                if (m_lstItems[i].GetMagnetState())
                    continue;
                if (m_lstItems[i].z <= needZ)
                    continue;
                if (m_lstItems[i].z >= needZ + MAGNET_DISTANCE)
                    continue;
                m_lstItems[i].SetMagnetState(true);
                m_lstItems[i].SetNeedTime(1);
            }
        }

        /// <summary>
        /// 双倍金币: 开启时地图上的小金币变为大金币, 结束时变回
        /// </summary>
        public void SetDoubleGoldState(bool b)
        {
            for (int i = 0; i < m_lstItems.Count; i++)
                SetDoubleGold(m_lstItems[i], b);
        }

        private void SetDoubleGold(GridItem item, bool b)
        {
            // Only items whose type ends in the SmallGold digit are changed. The higher digits are
            // kept, and the last digit becomes BigGold or SmallGold. item.type itself is not
            // reassigned here, only the resource id and the item's gold mode.
            if (item.type % 10 != (int)eItemType.SmallGold)
                return;
            int type = item.type - (int)eItemType.SmallGold + (int)(b ? eItemType.BigGold : eItemType.SmallGold);
            item.SetResoureceID(StaticDataManager.instance.gridStylesData.GetResourceIDByType(type, m_wStyleID));
            if (b)
                item.SetToBigGold();
            else
                item.SetToSmallGold();
        }

        public void MagnetItem(Vector3 pos)
        {
            for (int i = 0; i < m_lstItems.Count; i++)
            {
                if (!m_lstItems[i].GetInitState())
                    continue;
                if (!m_lstItems[i].State)
                    continue;
                if (m_lstItems[i].animateState)
                    continue;
                if (!m_lstItems[i].GetMagnetState())
                    continue;
                // Only magnet items whose GameObject is still active chase the position.
                if (!m_lstItems[i].GetGameObject().activeSelf)
                    continue;
                m_lstItems[i].ChasePlayerCharacter(pos);
            }
        }

        /// <summary>
        /// 获取复活高度
        /// </summary>
        /// <param name="z"></param>
        /// <returns></returns>
        public float GetReviveHeight(uint z)
        {
            // Returns the highest y among planes that end after localZ and start no more than 30
            // units ahead of it, or 0 if none. The result is local and does not include the start
            // point y.
            float loaclZ = z - m_fStartZ;
            float max = float.MinValue;
            for (int i = 0; i < m_lstPlanes.Count; i++)
            {
                if (m_lstPlanes[i].z + m_lstPlanes[i].GetLength() * 0.0001f <= loaclZ)
                    continue;
                if (m_lstPlanes[i].z > loaclZ + 30)
                    continue;
                if (max < m_lstPlanes[i].y)
                    max = m_lstPlanes[i].y;
            }
            if (max == float.MinValue)
                max = 0;

            return max;
        }

        /// <summary>
        /// 重置怪物计时
        /// </summary>
        public void ResetMonsterTimer()
        {
            // Resets the alive timer on every breakable and boss in the lists.
            for (int i = 0; i < m_lstBreakAble.Count; i++)
                m_lstBreakAble[i].GetMonsterControl().ResetAliveTimer();
            for (int i = 0; i < m_lstBosses.Count; i++)
                m_lstBosses[i].GetMonsterControl().ResetAliveTimer();
        }

        /// <summary>
        /// 激活指定范围内的物体
        /// 增压判定以距离角色开始位置的位置进行加速
        /// </summary>
        /// <param name="z"></param>
        /// <param name="distance"></param>
        public void BoostMap(float z, float distance)
        {
            // Activates every instantiated, inactive block with local z in (start, end].
            // Show-triggered blocks are left alone, and the boss list is not included.
            float start = z - m_fStartZ;
            float end = start + distance;
            BoostSingleList(m_lstPlanes, start, end);
            BoostSingleList(m_lstItems, start, end);
            BoostSingleList(m_lstObstacles, start, end);
            BoostSingleList(m_lstTriggers, start, end);
            BoostSingleList(m_lstWalls, start, end);
            BoostSingleList(m_lstBottoms, start, end);
            BoostSingleList(m_lstBreakAble, start, end);
            BoostSingleList(m_lstPortals, start, end);
        }

        private void BoostSingleList<T>(List<T> lst, float start, float end) where T : GridBlockBase
        {
            for (int i = 0; i < lst.Count; i++)
                BoostObjectState(lst[i], start, end);
        }

        private void BoostSingleList(List<GridPortal> lst, float start, float end)
        {
            for (int i = 0; i < lst.Count; i++)
            {
                // A boosted portal also gets its target map, exactly as in normal activation.
                if (BoostObjectState(lst[i], start, end))
                    ActiveSinglePortal(lst[i]);
            }
        }


        private bool BoostObjectState(GridBlockBase p, float start, float end)
        {
            if (!p.GetInitState())
                return false;
            if (p.GetTriggerGroup() != 0 && p.GetTriggerType() == eTriggerObjectType.eTriggerObjectType_Show)
                return false;
            if (p.State)
                return false;
            if (p.z <= start)
                return false;
            if (p.z > end)
                return false;
            ActiveSingleObject(p);

            return true;
        }

        internal eWallState CheckOnWall(float x, float z, float xSpeed, float zSpeed, out float height)
        {
            float needZ = z - m_fStartZ;
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                if (!m_lstWalls[i].GetInitState())
                    continue;
                if (!m_lstWalls[i].State)
                    continue;
                // Only instantiated, active walls within 5 units in x are considered.
                float deltaX = Mathf.Abs(x - m_lstWalls[i].x);
                if (deltaX >= 5)
                    continue;
                // Projects z to the moment the player reaches the wall's x. For example, a deltaX
                // of 2 at xSpeed 8 takes 0.25, and at zSpeed 40 that adds 10 to needZ.
                float deltaZ = deltaX / xSpeed;
                float rangZ = zSpeed * deltaZ + needZ;
                if (!m_lstWalls[i].CheckIn(rangZ))
                    continue;

                // The height is the wall's local y plus the start point y. A player to the right
                // of the wall (greater x) gets Left. The first matching wall decides the result.
                height = m_lstWalls[i].y + m_v3StartPoint.y;
                if (x > m_lstWalls[i].x)
                {
                    return eWallState.eWallState_Left;
                }
                else
                {
                    return eWallState.eWallState_Right;
                }
            }
            // With no wall in range, height is 0 and the state is None.
            height = 0;
            return eWallState.eWallState_None;
        }

        /// <summary>
        /// 容器方法的封装
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lst"></param>
        private void DisposeSingleList<T>(List<T> lst) where T : GridBlockBase
        {
            // Only instantiated blocks own an object to destroy. The lists themselves are not
            // cleared.
            for (int curObj = 0; curObj < lst.Count; curObj++)
                if (lst[curObj].GetInitState())
                    lst[curObj].Destroy();
        }

        /// <summary>
        /// 容器方法的封装
        /// </summary>
        /// <param name="lst"></param>
        private void DisposeSingleList(List<GridPortal> lst)
        {
            for (int curObj = 0; curObj < lst.Count; curObj++)
            {
                GridPortal grid = lst[curObj];
                if (grid.GetInitState())
                {
                    // Portals also remove their target scene map unless no target was assigned
                    // (uint.MaxValue).
                    uint id = grid.GetTargetMapID();
                    if (id != uint.MaxValue)
                        m_cMapManager.RemoveSceneMap(id);
                    grid.Destroy();
                }
            }
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Turns the track off, then destroys the blocks, the side buildings and finally the
            // parent object that holds the curve and grid objects.
            m_cTrack.SetState(false);
            DisposeSingleList(m_lstPlanes);
            DisposeSingleList(m_lstObstacles);
            DisposeSingleList(m_lstItems);
            DisposeSingleList(m_lstTriggers);
            DisposeSingleList(m_lstBottoms);
            DisposeSingleList(m_lstWalls);
            DisposeSingleList(m_lstBreakAble);
            DisposeSingleList(m_lstPortals);
            DisposeSingleList(m_lstBosses);
            for (int i = 0; i < m_lstLeftMidBuilding.Count; i++)
                m_lstLeftMidBuilding[i].Destroy();
            for (int i = 0; i < m_lstRightMidBuilding.Count; i++)
                m_lstRightMidBuilding[i].Destroy();
            GameObject.Destroy(m_objParent);
        }
        #endregion
    }
}
