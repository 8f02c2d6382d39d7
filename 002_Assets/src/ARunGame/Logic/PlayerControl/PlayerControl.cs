/*
 * Runs one player's run. It builds per-run stats from the character's base values, its equipment,
 * its badges and values read from Lua. Each frame it turns distance travelled into score and speed
 * and pulls magnetised items. Collisions arrive through the character's trigger callback and are
 * routed by tag into energy loss, boosts, jumps, item pickups or a win. Energy, gold combo and
 * score counters live here and are shared by the trigger handler, the public score hooks and the
 * update loop, and the UI is refreshed by raising event IDs looked up from Lua. The constructor
 * runs Init before OnUpdate or any trigger can be used, and Dispose removes the trigger
 * subscription that Init adds.
 */
using UnityEngine;
using U3DTools.UISystem;
using ARunGame.CurveSystem;
using U3DTools.TimerSystem;
using System;
using U3DTools.Utility;
using System.Collections.Generic;
using U3DTools.SoundSystem;

namespace ARunGame
{
    /// <summary>
    /// Owns the three character helpers it creates in Init. CharacterControl supplies position and
    /// run distance, CharacterState holds timed item states such as magnet and rush shield, and
    /// CharacterEffect plays visuals.
    /// </summary>
    public class PlayerControl : IUpdateAble
    {
        #region Property getter/setter and ctor
        /// <summary>
        /// Gold added per small coin pickup, read once from Lua in the constructor. Being readonly,
        /// it can only be assigned there, like the two counts below.
        /// </summary>
        private readonly uint SMALL_GOLD_ITEM_GAINED_COUNT;
        private readonly uint BIG_GOLD_ITEM_GAINED_COUNT;
        private readonly uint ENERGY_ITEM_GAINED_COUNT;

        /// <summary>
        /// Attack model used when the character has no equipment.
        /// </summary>
        private const uint DEFAULT_ATTACK_MODEL_ID = 5401001;
        private ICharacHPBarHelper m_characterBarHelper;
        private GameObject m_objCharacter = null;

        /// <summary>
        /// Key passed to PlayerManager in Init to fetch the character's base stats, equipment and
        /// badges.
        /// </summary>
        private uint m_dwCharacterID;
        /// <summary>
        /// Sum of all coins picked up. Combo bonus gold is excluded and goes only into
        /// m_dwTotalGold.
        /// </summary>
        private uint m_dwTotalGainedGold = 0;
        private uint m_dwGainedGold = 0;//当前获得数 用作计算连击
        private uint m_dwTotalGold = 0;//总金币数
        private uint m_dwGoldMultiply = 0;//当前连击数
        /// <summary>
        /// Best combo reached this run; it is only ever raised.
        /// </summary>
        private uint m_dwHighestGoldMultiply = 0;
        /// <summary>
        /// Whole units of distance already credited with score. It trails
        /// CharacterControl.RunDistance by less than one unit.
        /// </summary>
        private uint m_dwRunDistance = 0;
        /// <summary>
        /// Distance run before the first injury. It stops growing once m_bFirstInjure is set.
        /// </summary>
        private uint m_dwNoInjuryRunDistance = 0;
        private uint m_dwRunningScore = 0;
        /// <summary>
        /// Current energy, acting as health. It is clamped to m_dwMaxEnergy on gain and to zero on
        /// loss, and reaching zero triggers death.
        /// </summary>
        private uint m_dwEnergy;
        private uint m_dwMaxEnergy;
        private uint m_dwAttack;
        /// <summary>
        /// Critical chance out of 10000, compared against a random roll in Attack.
        /// </summary>
        private uint m_dwCritical;
        /// <summary>
        /// Starts at 15, but Init replaces it via SetSpeed before any frame runs.
        /// </summary>
        private uint m_dwSpeed = 15;
        private uint m_dwEquipModel;
        private uint m_dwMagnetDuration;
        private uint m_dwDoubleGoldDruation;
        private uint m_dwEnergyAddition;
        /// <summary>
        /// Clearing score and gold start at 10000 in the constructor and gain character, equipment
        /// and badge bonuses in Init.
        /// </summary>
        private uint m_dwClearingScore;
        private uint m_dwClearingGold;
        private uint m_dwAutoRevive;
        /// <summary>
        /// Set on the first energy loss; after that m_dwNoInjuryRunDistance stops growing.
        /// </summary>
        private bool m_bFirstInjure = false;
        /// <summary>
        /// Last state sent to the wall jump image, so SetWallFlag can skip repeated events.
        /// </summary>
        private bool m_bWallFlag = false;
        private uint m_dwInjureCount = 0;
        private uint m_dwObsKillCount = 0;
        private uint m_dwMonsterKillCount = 0;
        private uint m_dwReviveCount = 0;
        /// <summary>
        /// Seconds left of the post-hit slowdown. While it is above zero the player cannot be
        /// injured, and SetSpeed leaves the slowed speed in place.
        /// </summary>
        private float m_fReviveSlowdownDuration = 0;
        /// <summary>
        /// UI event IDs resolved from Lua by name at the end of Init; until then they hold zero.
        /// </summary>
        private UInt32 m_dwOnGameScoreChange = 0;
        private UInt32 m_dwOnJumpImgSetActiveTrue = 0;
        private UInt32 m_dwOnJumpImgSetActiveFalse = 0;

        /// <summary>
        /// Score rates. Those fetched with the scene ID can differ per scene; the rest are shared
        /// across scenes.
        /// </summary>
        private uint m_dwScorePerMeter;
        private uint m_dwScorePerWallRun;
        private uint m_dwScorePerBreakAble;
        private uint m_dwScorePerBoss;
        private uint m_dwScorePerObs;
        private uint m_dwScorePerGold;
        private uint m_dwScorePerGoldCombo;
        private uint m_dwScoreObstacleJump;
        private uint m_dwScoreRingThrough;
        private uint m_dwScoreTriggerJump;

        public GameManager gameManager { get; private set; }
        public PlayerCharacterControl CharacterControl { get; private set; }
        public PlayerCharacterEffect CharacterEffect { get; private set; }
        public PlayerCharacterState CharacterState { get; private set; }
        public uint RunSpeed { get { return m_dwSpeed; } }

        /// <summary>
        /// The game manager is stored before any Lua call because Init reads the scene ID from it.
        /// Readonly values such as RushShieldSpeed must be set here rather than in Init.
        /// </summary>
        public PlayerControl(GameManager game,GameObject go, uint characterID)
        {
            gameManager = game;
            m_objCharacter = go;
            m_dwCharacterID = characterID;
            m_characterBarHelper = m_objCharacter.GetComponent<ICharacHPBarHelper>();
            m_dwMagnetDuration = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetMangetBaseDuration"));
            m_dwDoubleGoldDruation = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetDoubleGoldBaseDuration"));
            // Base clearing bonuses, before Init adds character, equipment and badge values.
            m_dwClearingScore = 10000;
            m_dwClearingGold = 10000;
            m_dwAutoRevive = 0;
            SMALL_GOLD_ITEM_GAINED_COUNT = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetSmallGoldItemValue"));
            BIG_GOLD_ITEM_GAINED_COUNT = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetBigGoldItemValue"));
            ENERGY_ITEM_GAINED_COUNT = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEnergyItemValue"));
            RushShieldSpeed = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetRushShieldSpeed"));

            Init();
        }
        #endregion
        #region Init

        private void Init()
        {
            // Every score rate is loaded first, so UpdateRunDistance never uses an unset
            // multiplier.
            m_dwScorePerMeter = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerMeter", gameManager.GetSceneID()));
            m_dwScorePerWallRun = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerWallRun"));
            m_dwScorePerBreakAble = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerBreakAble"));
            m_dwScorePerBoss = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerBoss", gameManager.GetSceneID()));
            m_dwScorePerObs = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerObs"));
            m_dwScorePerGoldCombo = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerGoldCombo", gameManager.GetSceneID()));
            m_dwScorePerGold = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerGold", gameManager.GetSceneID()));
            m_dwScoreObstacleJump = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerObstacleJump"));
            m_dwScoreRingThrough = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerRingThrough"));
            m_dwScoreTriggerJump = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetScorePerTriggerJump"));
            ComboGlodCount = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetComboGlodCount"));
            // Run distance is still zero here, so this fetches the scene's starting speed.
            SetSpeed();

            PlayerCharacter ch = PlayerManager.instance.GetCharacter(m_dwCharacterID);

            // Stats are built additively: character base, then the equipped item, then each
            // non-zero badge slot. For example, energy 100 plus an equip giving 20 and one badge
            // giving 10 starts the run at 130.
            m_dwEnergy = ch.Energy;
            m_dwMaxEnergy = ch.MaxEnergy;
            m_dwAttack = ch.Attack;
            m_dwCritical = ch.Critical;
            m_dwClearingGold += ch.ClearGold;
            m_dwClearingScore += ch.ClearScore;
            m_dwAutoRevive += ch.Revive;

            // Reports which character was used in this scene as an analytics event; equipment and
            // badges are reported the same way below.
            Dictionary<string, object> dic =new Dictionary<string,object>();
            dic.Add("SceneID", gameManager.GetSceneID().ToString());
            dic.Add("CharID", ch.ID.ToString());
            TalkingDataHelper.instance.talkingData.OnEvent("CharacterUsage", dic);

            // An equip ID of zero means nothing is equipped, so the default attack model is used
            // and no equipment bonus is added.
            if(ch.GetEquip() == 0)
            {
                m_dwEquipModel = DEFAULT_ATTACK_MODEL_ID;
            }
            else
            {
                PlayerEquip pEquip = PlayerManager.instance.GetPlayerEquip(ch.GetEquip());
                m_dwEquipModel = pEquip.AttackModel;
                m_dwEnergy += pEquip.Energy;
                m_dwMaxEnergy += pEquip.MaxEnergy;
                m_dwAttack += pEquip.Attack;
                m_dwCritical += pEquip.Critical;
                m_dwClearingGold += pEquip.ClearGold;
                m_dwClearingScore += pEquip.ClearScore;
                m_dwAutoRevive += pEquip.Revive;

                Dictionary<string, object> dic2 = new Dictionary<string, object>();
                dic2.Add("SceneID", gameManager.GetSceneID().ToString());
                dic2.Add("EquipID", pEquip.ID.ToString());
                TalkingDataHelper.instance.talkingData.OnEvent("EquipUsage", dic2);
            }

            for (int index = 0; index < ch.GetBadgeCount(); index++)//加徽章属性
            {
                // Empty badge slots hold zero and are skipped.
                if (ch.GetBadgeID(index) != 0)
                {
                    PlayerBadge badge = StaticDataManager.instance.GetBadge(ch.GetBadgeID(index));
                    m_dwEnergy += badge.Energy;
                    m_dwMaxEnergy += badge.MaxEnergy;
                    m_dwAttack += badge.Attack;
                    m_dwCritical += badge.Critical;
                    m_dwClearingGold += badge.ClearGold;
                    m_dwClearingScore += badge.ClearScore;
                    m_dwAutoRevive += badge.Revive;

                    Dictionary<string, object> dic3 = new Dictionary<string, object>();
                    dic3.Add("SceneID", gameManager.GetSceneID().ToString());
                    dic3.Add("BadgeID", badge.ID.ToString());
                    TalkingDataHelper.instance.talkingData.OnEvent("BadgeUsage", dic3);
                }
            }

            // Pre-pools objects of the attack model so thrown weapons can be spawned from the
            // object pool.
            ObjectPoolManager.instance.CacheObject(m_dwEquipModel, 5, 20, 5, uint.MaxValue);

            // CharacterControl is created and initialised first because the hand setup right below
            // calls into it.
            CharacterControl = new PlayerCharacterControl(this);
            CharacterControl.Init(m_objCharacter);

            #region 初始化握武器的手
            // Without equipment the weapon is held in the right hand; otherwise the hand comes
            // from the equipment's static data.
            if (ch.GetEquip() == 0)
                CharacterControl.InitDefaultHand(eEquipDefaultHand.eEquipDefaultHand_Right);
            else
                CharacterControl.InitDefaultHand(StaticDataManager.instance.equipData.GetValue(ch.GetEquip()).EquipDefaultHand);
            #endregion

            CharacterControlHelper helper = m_objCharacter.GetComponent<CharacterControlHelper>();
            Debug.Assert(helper != null, "helper is null");
            CharacterEffect = new PlayerCharacterEffect(helper);
            CharacterState = new PlayerCharacterState(this);

            // Adds the trigger relay component if the character lacks one, then routes its trigger
            // events to OnTriggerEnter. The collider is switched on because OnDeath turns it off.
            PlayerObjectHelp playerObjHelp = m_objCharacter.GetComponent<PlayerObjectHelp>();
            if (playerObjHelp == null)
                playerObjHelp = m_objCharacter.AddComponent<PlayerObjectHelp>();
            playerObjHelp.On_TriggerEnter += OnTriggerEnter;
            m_objCharacter.GetComponent<Collider>().enabled = true;

            m_dwOnGameScoreChange = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnGameScoreChange"));
            m_dwOnJumpImgSetActiveTrue = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnJumpImgSetActiveTrue"));
            m_dwOnJumpImgSetActiveFalse = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnJumpImgSetActiveFalse"));
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Resets the HP bar to full and clears states and effects. It then removes the trigger
        /// handler, so collisions after disposal no longer reach this instance.
        /// </summary>
        public void Dispose()
        {
            if(m_characterBarHelper != null)
                m_characterBarHelper.SetHPBar(1.0f);
            CharacterState.ClearState();
            CharacterEffect.ClearAllEffects();
            CharacterControl.Dispose();
            PlayerObjectHelp playerObjHelp = m_objCharacter.GetComponent<PlayerObjectHelp>();
            Debug.Assert(playerObjHelp != null, "help == null");
            playerObjHelp.On_TriggerEnter -= OnTriggerEnter;
        }
        #endregion

        #region Getter
        public Transform GetPlayerTrans()
        {
            return CharacterControl.GetTransform();
        }

        public Vector3 GetPlayerPos()
        {
            return CharacterControl.Pos;
        }

        public uint GetRunDistance()
        {
            return m_dwRunDistance;
        }

        public uint GetRunningScore()
        {
            return m_dwRunningScore;
        }

        public uint GetEnergy()
        {
            return m_dwEnergy;
        }

        public uint GetMaxEnergy()
        {
            return m_dwMaxEnergy;
        }

        public uint GetTotalGainedGold()
        {
            return m_dwTotalGainedGold;
        }

        public uint GetComboCount()
        {
            return m_dwGoldMultiply;
        }

        /// <summary>
        /// Progress toward the next combo as a fraction. For example, 30 gold gained with
        /// ComboGlodCount 50 gives 0.6.
        /// </summary>
        public float GetComboFillamount()
        {
            return (float)m_dwGainedGold / ComboGlodCount;
        }

        public uint GetTotalGold()
        {
            return m_dwTotalGold;
        }

        public uint GetEquipModel()
        {
            return m_dwEquipModel;
        }

        public uint GetNoInjuryRunDistance()
        {
            return m_dwNoInjuryRunDistance;
        }

        public uint GetHighestGoldMultiply() { return m_dwHighestGoldMultiply; }

        public uint GetInjuryCount() { return m_dwInjureCount; }

        public uint GetObsKillCount() { return m_dwObsKillCount; }

        public uint GetMonsterKillCount() { return m_dwMonsterKillCount; }

        public uint GetReviveCount() { return m_dwReviveCount; }

        public uint GetMagnetDuration() { return m_dwMagnetDuration; }

        public uint GetDoubleGoldDuration() { return m_dwDoubleGoldDruation; }

        public uint GetClearingAdditionScore() { return m_dwClearingScore; }

        public uint GetClearingGold() { return m_dwClearingGold; }

        public uint GetAutoRevive() { return m_dwAutoRevive; }

        /// <summary>
        /// The camera uses the same speed as the player, including the rush shield override.
        /// </summary>
        public float GetCameraSpeed() { return GetRealSpeed(); }

        /// <summary>
        /// While the rush shield state is active, the Lua-configured rush shield speed replaces the
        /// distance-based run speed.
        /// </summary>
        public float GetRealSpeed()
        {
            if (CharacterState.HasRushShield())
                return RushShieldSpeed;
            else
                return RunSpeed;
        }
        #endregion

        #region Update

        /// <summary>
        /// Credits distance first, using the run distance left by the previous frame's
        /// CharacterControl.OnUpdate, then moves the character and ticks its states. It returns
        /// true on every call.
        /// </summary>
        public bool OnUpdate()
        {
            UpdateRunDistance();

            CharacterControl.OnUpdate();

            CharacterState.OnUpdate();
            CharacterEffect.FlyAnimateChecker();

            // SetItemMangetState runs only while the magnet state is active, but MagnetItem is
            // called every frame regardless.
            if (CharacterState.HasMagnet())
                SetItemMangetState();
            MagnetItem();

            // Counts down the slowdown set by SetReviveSlowdown. Once it drops below zero,
            // SetSpeed restores the distance-based speed; 1.0 s lasts about 60 frames at 60 fps.
            if (m_fReviveSlowdownDuration > 0)
            {
                m_fReviveSlowdownDuration -= Time.deltaTime;
                if (m_fReviveSlowdownDuration < 0)
                    SetSpeed();
            }
            return true;
        }

        private void SetItemMangetState()
        {
            gameManager.mapManager.GetCurrentSceneMap().SetItemMagnetState(CharacterControl.RunDistance);
        }

        private void MagnetItem()
        {
            gameManager.mapManager.GetCurrentSceneMap().MagnetItem(CharacterControl.Pos);
        }

        private void UpdateRunDistance()
        {
            // Returns early when the control's distance is below the credited one, which keeps the
            // unsigned difference from wrapping.
            if (CharacterControl.RunDistance < m_dwRunDistance)
                return;

            // The cast drops any fraction, so credit moves in whole units. At 10.7 with 10
            // credited nothing happens; at 11.2 one unit is added and scores m_dwScorePerMeter.
            uint distanceChange = (uint)(CharacterControl.RunDistance - m_dwRunDistance);
            if (distanceChange != 0)
            {
                m_dwRunDistance += distanceChange;
                ScoreChange(m_dwScorePerMeter * distanceChange);
                if (!m_bFirstInjure)
                    m_dwNoInjuryRunDistance += distanceChange;
                // Speed is refreshed only when the credited distance changes, and the score UI and
                // guide check run at the same time.
                SetSpeed();

                UIEventHandle.instance.CallEvent(m_dwOnGameScoreChange);
                gameManager.GuideChecker();
            }
        }

        /// <summary>
        /// Looks up speed from Lua using the scene and the credited distance. The lookup is skipped
        /// during the revive slowdown, so the slowed speed of 2 stays until the countdown ends.
        /// </summary>
        private void SetSpeed()
        {
            if (m_fReviveSlowdownDuration > 0)
                return;

            m_dwSpeed = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetSpeedByDistance", gameManager.mapManager.GetSceneID(), m_dwRunDistance));
        }

        #endregion

        #region Attack

        /// <summary>
        /// Converts a world position into track space. It applies the inverse of the curve control
        /// point's transform at the player's position along the curve, then adds that curve offset
        /// back to z, so z measures distance along the track.
        /// </summary>
        public Vector3 GetAttackerPos(Vector3 attPos)
        {
            float curvePosZ = CharacterControl.RunDistance - gameManager.mapManager.GetCurrentSceneMap().GetStartZ();
            CurveControlPoint curveControl = gameManager.mapManager.GetCurrentSceneMap().GetCurveSystem().GetCurrentPoint(curvePosZ);
            var matrix = Matrix4x4.TRS(curveControl.position, curveControl.rotation, Vector3.one);
            var relativePos = matrix.inverse.MultiplyPoint3x4(attPos);
            relativePos.z += curvePosZ;
            return relativePos;
        }

        /// <summary>
        /// Applies the same track-space transform as GetAttackerPos to CharacterControl's target
        /// transform.
        /// </summary>
        public Vector3 GetAttackTargetPos()
        {
            float curvePosZ = CharacterControl.RunDistance - gameManager.mapManager.GetCurrentSceneMap().GetStartZ();
            CurveControlPoint curveControl = gameManager.mapManager.GetCurrentSceneMap().GetCurveSystem().GetCurrentPoint(curvePosZ);
            var matrix = Matrix4x4.TRS(curveControl.position, curveControl.rotation, Vector3.one);
            var relativePos = matrix.inverse.MultiplyPoint3x4(CharacterControl.GetTargetTransform().position);
            relativePos.z += curvePosZ;
            return relativePos;
        }

        /// <summary>
        /// Set during the attack wind-up in Attack and cleared when the delayed throw fires.
        /// </summary>
        private bool m_bAttackDelay = false;
        private readonly uint RushShieldSpeed;
        private uint ComboGlodCount;

        private const float ATTACK_DURATION = 0.25f;

        /// <summary>
        /// Allows one attack at a time: it is refused during the wind-up and while bulletControl
        /// still counts any player bullet.
        /// </summary>
        public bool CheckCanAttack()
        {
            if (m_bAttackDelay || gameManager.bulletControl.GetPlayerBullerCount() > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Starts the throw animation, then fires 0.2 s later through a one-shot timer. The target
        /// and the critical roll are taken when the timer fires, not when Attack is called.
        /// </summary>
        public void Attack(Transform lPoint, Transform rPoint, eEquipDefaultHand hand)
        {
            m_bAttackDelay = true;
            CharacterControl.OnThrowWeapon();
            Timer.instance.CreateTimer(false).OneShot(0.2f,
                (float f) =>
                {
                    var target = gameManager.mapManager.GetCurrentSceneMap().GetAttackTarget(CharacterControl.RunDistance, GetPlayerTrans());

                    SoundManager.instance.PlaySound(90407);
                    // Random.Range with ints returns 0 to 10000, and a critical happens when the
                    // roll is at most m_dwCritical. For example, 2500 gives a 2501 in 10001 chance
                    // of double damage.
                    uint attackNum = UnityEngine.Random.Range(0, 10001) <= m_dwCritical ? m_dwAttack * 2 : m_dwAttack;

                    // A two-handed weapon fires one bullet from each throw point, with the same
                    // damage and target.
                    if (hand == eEquipDefaultHand.eEquipDefaultHand_Left || hand == eEquipDefaultHand.eEquipDefaultHand_Both)
                        FireBullet(attackNum, lPoint.position, target);
                    if (hand == eEquipDefaultHand.eEquipDefaultHand_Right || hand == eEquipDefaultHand.eEquipDefaultHand_Both)
                        FireBullet(attackNum, rPoint.position, target);

                    m_bAttackDelay = false;
                });
        }

        /// <summary>
        /// A bullet without a target uses the untargeted constructor. Either way its reset callback
        /// is CharacterControl.OnCatchWeapon, so resetting the bullet calls the character's catch
        /// handler.
        /// </summary>
        private void FireBullet(uint attNum, Vector3 attPoint, GridTargetAble target)
        {
            PlayerBullet bt;
            if (target != null)
                bt = new PlayerBullet(CharacterControl.GetTransform(), m_dwEquipModel, attPoint, target);
            else
                bt = new PlayerBullet(CharacterControl.GetTransform(), m_dwEquipModel, attPoint);
            bt.SetResetDele(CharacterControl.OnCatchWeapon);

            bt.SetAttack(attNum);
            gameManager.bulletControl.FirePlayerBullet(bt);
        }

        #endregion

        #region check injure

        /// <summary>
        /// Injury is skipped under rush shield, during the revive slowdown and in the rush run
        /// state. DeathZone and OnNoZMove do not consult this check.
        /// </summary>
        public bool CheckCharacterInjure()
        {
            if (CharacterState.HasRushShield()) return false;
            if (m_fReviveSlowdownDuration > 0) return false;
            if (CharacterControl.GetState() == PlayerCharacterControl.eCharacterControlState.eCharacterControlState_RushRun) return false; 
            return true;
        }

        /// <summary>
        /// Gives one second at speed 2 during which no injury applies. OnUpdate counts it down, and
        /// SetSpeed stays blocked until then.
        /// </summary>
        public void SetReviveSlowdown()
        {
            m_fReviveSlowdownDuration = 1.0f;
            m_dwSpeed = 2;
        }
        #endregion

        #region OnBeHit
        
        /// <summary>
        /// Dispatches on the collider's tag; only the first matching branch runs per contact.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Obstacle"))
            {
                other.gameObject.SetActive(false);//必须先把自己设为失活 不然NormalMap 二次碰撞后 会直接记入

                if (!CheckCharacterInjure())
                    return;

                // If energy survives the hit, the slowdown starts. If energy drops to zero,
                // EnegryChange has already run OnDeath and no slowdown is set.
                uint costEnergy = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("CollisionCostEnergy"));
                if (EnegryChange(costEnergy, false))
                    SetReviveSlowdown();
            }
            else if (other.CompareTag("RushShield"))
            {
                CharacterState.GainState(eItemType.RushShield);

                uint rushSpeed = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetRushShieldSpeed"));
                // The Lua time is multiplied by 0.001 (milliseconds to seconds), so the map is
                // boosted by speed times seconds. For example, speed 40 for 3000 ms boosts by 120.
                float rushTime = Convert.ToSingle(LuaManagerHelper.instance.CallLuaFunc("GetRushShieldTime")) * 0.001f;
                gameManager.mapManager.GetCurrentSceneMap().BoostMap(CharacterControl.RunDistance, rushSpeed * rushTime);
            }
            else if (other.CompareTag("TriggerJump"))
            {
                CharacterControl.ChangeState(PlayerCharacterControl.eCharacterControlState.eCharacterControlState_TriggerJump);
                OnTriggerJumpScore();
            }
            else if (other.CompareTag("Ring"))
            {
                CharacterControl.ChangeState(PlayerCharacterControl.eCharacterControlState.eCharacterControlState_Ring);
                OnRingScore();
            }
            else if (other.CompareTag("RushRun"))
            {
                ScoreChange(m_dwScoreRingThrough);//这个技能 给一个回血的  给个分数用于区分
                CharacterControl.ChangeState(PlayerCharacterControl.eCharacterControlState.eCharacterControlState_RushRun);
                uint rushSpeed = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetRushRunSpeed"));
                float rushTime = Convert.ToSingle(LuaManagerHelper.instance.CallLuaFunc("GetRushRunTime")) * 0.001f;
                gameManager.mapManager.GetCurrentSceneMap().BoostMap(CharacterControl.RunDistance, rushSpeed * rushTime);
            }
            else if (other.CompareTag("DeathZone"))
            {
                // Falling costs energy with no shield or slowdown check. If any energy remains,
                // OnRevive lifts the player back onto the track.
                uint costEnergy = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("FallCostEnergy"));
                if (EnegryChange(costEnergy, false))
                    OnRevive();
            }
            else if (other.CompareTag("Item_SmallGold"))
            {
                // Pickups are deactivated before the gain, so the same item cannot trigger again.
                other.gameObject.SetActive(false);
                GainItem(eItemType.SmallGold);
            }
            else if (other.CompareTag("Item_BigGold"))
            {
                other.gameObject.SetActive(false);
                GainItem(eItemType.BigGold);
            }
            else if (other.CompareTag("Item_Energy"))
            {
                other.gameObject.SetActive(false);
                GainItem(eItemType.Energy);
            }
            else if (other.CompareTag("Item_Magnet"))
            {
                other.gameObject.SetActive(false);
                GainItem(eItemType.Magnet);
            }
            else if (other.CompareTag("Item_DoubleGold"))
            {
                other.gameObject.SetActive(false);
                GainItem(eItemType.DoubleGold);
            }
            else if (other.CompareTag("FinishPoint"))
            {
                // Reaching the finish point hands the win to the game manager.
                gameManager.OnNormalWin();
            }
            else if (other.CompareTag("ObstacleJumpTrigger"))
            {
                OnObsJumpScore();
            }
        }

        /// <summary>
        /// Applies the same energy cost and revive as the DeathZone tag.
        /// </summary>
        public void OnNoZMove()
        {
            uint costEnergy = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("FallCostEnergy"));
            if (EnegryChange(costEnergy, false))
                OnRevive();
        }

        private void OnRevive()
        {
            // Looks up the revive height for the credited distance and raises it by 5. It converts
            // that height from the curve's local space at the current run distance into a world
            // position, then switches to the revive fly state.
            float height = gameManager.mapManager.GetCurrentSceneMap().GetReviveHeight(m_dwRunDistance) + 5;
            CurveControlPoint curveControl = gameManager.mapManager.GetCurrentSceneMap().
                GetCurveSystem().GetCurrentPoint(CharacterControl.RunDistance - gameManager.mapManager.GetCurrentSceneMap().GetStartZ());
            Vector3 upPos = CurveSystem.CurveSystem.PositionTransfrom(curveControl.position, curveControl.rotation ,new Vector3(0, height, 0));
            CharacterControl.SetPos(upPos);
            CharacterControl.ChangeState(PlayerCharacterControl.eCharacterControlState.eCharacterControlState_ReviveFly);
        }

        #endregion
        #region Change AttributeShow
        private void ScoreChange(uint change)
        {
            m_dwRunningScore += change;
        }

        /// <summary>
        /// Each coin adds gold score and fills combo progress. For example, with ComboGlodCount 50,
        /// progress 45 plus 10 reaches 55: progress drops to 5, the combo count rises by one, and
        /// Lua bonus gold for that count is added to total gold only.
        /// </summary>
        public void GoldChange(uint changeValue, bool isPlus = true)
        {
            if (isPlus)
            {
                OnGainGoldScore(changeValue);

                m_dwTotalGainedGold += changeValue;
                m_dwGainedGold += changeValue;
                m_dwTotalGold += changeValue;
                // Only one combo step is taken per call, so a single gain can raise the combo
                // count by at most one.
                if (m_dwGainedGold >= ComboGlodCount)
                {
                    SoundManager.instance.PlaySound(90404);
                    m_dwGainedGold -= ComboGlodCount;
                    if (++m_dwGoldMultiply > m_dwHighestGoldMultiply)
                        m_dwHighestGoldMultiply = m_dwGoldMultiply;

                    m_dwTotalGold += Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetComboRewardGlod", m_dwGoldMultiply));

                    OnComboScore();
                    CharacterEffect.StartGoldComboScreenEffect();
                    CharacterEffect.PlayFeetEffect();
                    UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnComboChange")));
                }
            }
            else
            {
                // A negative change is ignored and raises no UI event.
                return;
            }
            // The fill amount UI is refreshed after every gain, whether or not a combo was
            // reached.
            UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnComboFillamountChange")));
        }

        public void OnGainGoldScore(uint count)
        {
            ScoreChange(m_dwScorePerGold * count);
        }

        /// <summary>
        /// Boss kills add score and show it at the screen point of pos but, unlike breakables and
        /// obstacles, are not counted.
        /// </summary>
        public void OnKillBoss(Vector3 pos)
        {
            ScoreChange(m_dwScorePerBoss);
            ShowScreenNum(m_dwScorePerBoss, pos);
        }

        public void OnKillBreakAble(Vector3 pos)
        {
            m_dwMonsterKillCount++;
            ScoreChange(m_dwScorePerBreakAble);
            ShowScreenNum(m_dwScorePerBreakAble, pos);
        }

        public void OnKillObstacle(Vector3 pos)
        {
            SoundManager.instance.PlaySound(90409);
            m_dwObsKillCount++;
            ScoreChange(m_dwScorePerObs);
            ShowScreenNum(m_dwScorePerObs, pos);
        }


        /// <summary>
        /// Wall running scores per unit of distance. For example, 3 per unit over 20 units gives
        /// 60, shown as left or right wall text.
        /// </summary>
        public void OnWallRunScore(bool isLeft, uint dis)
        {
            ScoreChange(m_dwScorePerWallRun * dis);
            ShowScreenNum(isLeft ? eEffectShowType.eEffectShowType_eff_show_LWallText :
                eEffectShowType.eEffectShowType_eff_show_RWallText, m_dwScorePerWallRun * dis);
        }

        public void OnTriggerJumpScore()
        {
            ScoreChange(m_dwScoreTriggerJump);
            ShowScreenNum(eEffectShowType.eEffectShowType_eff_show_OrganJumpText, m_dwScoreTriggerJump);
        }

        public void OnRingScore()
        {
            ScoreChange(m_dwScoreRingThrough);
            ShowScreenNum(eEffectShowType.eEffectShowType_eff_show_OrganRingText, m_dwScoreRingThrough);
        }

        /// <summary>
        /// The combo text shows the combo count, not the score added.
        /// </summary>
        public void OnComboScore()
        {
            ScoreChange(m_dwScorePerGoldCombo);
            ShowScreenNum(eEffectShowType.eEffectShowType_eff_show_ComboText, m_dwGoldMultiply);
        }

        public void OnObsJumpScore()
        {
            ScoreChange(m_dwScoreObstacleJump);
            ShowScreenNum(eEffectShowType.eEffectShowType_eff_show_ObstacleText, m_dwScoreObstacleJump);
        }


        /// <summary>
        /// Returns whether energy is still above zero afterwards. Gains clamp to the max: 80 plus
        /// 30 with a max of 100 gives 100.
        /// </summary>
        public bool EnegryChange(uint changeValue, bool isPlus = true)
        {
            if (isPlus)
                m_dwEnergy = m_dwEnergy + changeValue > m_dwMaxEnergy ? m_dwMaxEnergy : m_dwEnergy + changeValue;
            else
            {
                // Losses apply only while energy is non-zero, so a hit at zero energy only
                // refreshes the energy UI.
                if (m_dwEnergy != 0)
                {
                    Dictionary<string, object> dic =new Dictionary<string,object>();
                    dic.Add("SceneID", gameManager.GetSceneID().ToString());
                    dic.Add("InjureMeter", m_dwRunDistance.ToString());
                    TalkingDataHelper.instance.talkingData.OnEvent("SceneInjureMeter", dic);

                    m_dwInjureCount++;

                    // Any injury resets both combo progress and the combo count to zero.
                    m_dwGainedGold = 0;
                    m_dwGoldMultiply = 0;
                    CharacterEffect.StopFeetEffect();

                    CharacterEffect.PlayDeathEffect();

                    // Subtraction is floored at zero. For example, 30 energy losing 50 gives 0 and
                    // runs OnDeath, while 80 losing 50 leaves 30 and plays the hit effects.
                    m_dwEnergy = (uint)(m_dwEnergy > changeValue ? (int)(m_dwEnergy - changeValue) : 0);
                    if (m_dwEnergy == 0)
                    {
                        OnDeath();
                    }
                    else
                    {
                        CharacterEffect.StartGetHitScreenEffect();
                        CharacterEffect.PlayReviveEffect();
                    }
                    // Both combo UI events fire because the injury has just reset combo progress
                    // and count.
                    UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnComboChange")));
                    UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnComboFillamountChange")));

                    if (!m_bFirstInjure)
                        m_bFirstInjure = true;
                }
            }
            // The energy UI is refreshed on every call, including ignored losses.
            UInt32 OnEnergyChange = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnEnergyChange"));
            UIEventHandle.instance.CallEvent(OnEnergyChange);

            // The HP bar shows energy as a fraction of the max.
            if (m_characterBarHelper != null) m_characterBarHelper.SetHPBar((float)m_dwEnergy / m_dwMaxEnergy);

            return m_dwEnergy != 0 ? true : false;
        }

        /// <summary>
        /// Buying a life refills energy fully, since adding the max is clamped to it. It also moves
        /// the player back onto the track and re-enables the collider that OnDeath disabled.
        /// </summary>
        public void OnBuyLife()
        {
            m_dwReviveCount++;
            EnegryChange(m_dwMaxEnergy, true);
            OnRevive();
            CharacterEffect.PlayReviveEffect();
            m_objCharacter.GetComponent<Collider>().enabled = true;
        }
        
        /// <summary>
        /// Turning off the collider stops further trigger callbacks while dead, until OnBuyLife
        /// enables it again.
        /// </summary>
        private void OnDeath()
        {
            CharacterControl.ResetFlyAnimate();
            CharacterState.ClearState();
            CharacterEffect.ClearAllEffects();
            m_objCharacter.GetComponent<Collider>().enabled = false;
            gameManager.OnDeath();
        }
        #endregion
        #region Wall UI
        public void SetWallFlag(bool isShow, bool forceAction = false)
        {
            //不是强制设置 且状态一致就return
            if (!forceAction && m_bWallFlag == isShow)
                return;

            // Only state changes reach the UI, so calling this every frame raises events just on
            // transitions.
            m_bWallFlag = isShow;

            if (m_bWallFlag)
                UIEventHandle.instance.CallEvent(m_dwOnJumpImgSetActiveTrue);
            else
                UIEventHandle.instance.CallEvent(m_dwOnJumpImgSetActiveFalse);
        }
        #endregion

        #region Score UI
        /// <summary>
        /// Raises the score UI event and shows a typed text with a number, such as the combo count
        /// or points.
        /// </summary>
        private void ShowScreenNum(eEffectShowType type, uint num)
        {
            UIEventHandle.instance.CallEvent(m_dwOnGameScoreChange);
            LuaManagerHelper.instance.CallLuaFunc("ShowComboText", new object[] { (int)type, num });
        }

        /// <summary>
        /// Shows a point value at the screen position of a world point, projected through the game
        /// camera.
        /// </summary>
        private void ShowScreenNum(uint num, Vector3 pos)
        {
            UIEventHandle.instance.CallEvent(m_dwOnGameScoreChange);
            LuaManagerHelper.instance.CallLuaFunc("ShowDestoryText", new object[] { num, gameManager.GetCamera().WorldToScreenPoint(pos) });
        }
        #endregion

        #region item gained
        /// <summary>
        /// Gold pickups go through GoldChange and energy through the clamped gain path. Magnet and
        /// double gold only start a state in CharacterState, and other item types have no effect.
        /// </summary>
        public void GainItem(eItemType type)
        {
            switch (type)
            {
                case eItemType.SmallGold:
                    GoldChange(SMALL_GOLD_ITEM_GAINED_COUNT);
                    break;
                case eItemType.BigGold:
                    GoldChange(BIG_GOLD_ITEM_GAINED_COUNT);
                    break;
                case eItemType.DoubleGold:
                    CharacterState.GainState(eItemType.DoubleGold);
                    break;
                case eItemType.Energy:
                    EnegryChange(ENERGY_ITEM_GAINED_COUNT);
                    CharacterEffect.PlayGainEnergyEffect();
                    break;
                case eItemType.Magnet:
                    CharacterState.GainState(eItemType.Magnet);
                    break;
            }
        }
        #endregion

    }
}
