/*
 * Owns the whole saved player state as a lazily created singleton: currency, high score, settings,
 * owned characters, equipment, badges, scenes, items, and the achievement, daily task, sign-in and
 * guide objects. Every mutating method applies its change, fires the related achievement, UI or
 * analytics calls, and calls SaveFile, which only sets a dirty flag; the LateUpdate hook then
 * writes the whole state once. InitPlayerManager must run first, since it hooks LateUpdate and
 * either builds defaults or loads the file. GetBytes and Init(list) define one byte layout and
 * must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using U3DTools.Assets;
using U3DTools.FileSystem;
using U3DTools.Utility;
using U3DTools.UISystem;
using U3DTools.SoundSystem;

namespace ARunGame
{
    public class PlayerManager : IByteAble, IConvertAble
    {
        /// <summary>
        /// The save lives in Unity's persistent data folder under a fixed name. The same path is
        /// used for the existence check, the load and the save.
        /// </summary>
        private readonly string FILE_NAME = System.IO.Path.Combine(Application.persistentDataPath, "GameData");
        /// <summary>
        /// Dirty flag, set by SaveFile and cleared by OnLateUpdate when it writes, so many changes
        /// in one frame cost only one write.
        /// </summary>
        private bool m_bNeedSave = false;

        private static PlayerManager m_instance = null;
        /// <summary>
        /// Created on first access. The private constructor only allocates empty collections, so no
        /// player data exists until InitPlayerManager runs.
        /// </summary>
        public static PlayerManager instance { get { if (m_instance == null) m_instance = new PlayerManager();return m_instance; } }

        /// <summary>
        /// Owned characters and equipment are keyed by ID, so each ID appears once; the Check
        /// methods are consulted before adding.
        /// </summary>
        private Dictionary<uint, PlayerCharacter> m_dicCharacters;
        private Dictionary<uint, PlayerEquip> m_dicEquips;
        /// <summary>
        /// Owned badge IDs; GainBadge refuses duplicates.
        /// </summary>
        private List<uint> m_lstBadges;
        /// <summary>
        /// Scenes the player has at least unlocked; a scene missing from this list reports Locked.
        /// </summary>
        private List<PlayerScene> m_lstPlayerScenes;
        /// <summary>
        /// Item stacks, at most one per item ID; a stack is removed when its count reaches 0.
        /// </summary>
        private List<PlayerItem> m_lstPlayerItems;

        private PlayerManager()
        {
            this.m_lstPlayerScenes = new List<PlayerScene>(); 
            this.m_lstPlayerItems = new List<PlayerItem>(); 
            this.m_dicCharacters = new Dictionary<uint, PlayerCharacter>();
            this.m_dicEquips = new Dictionary<uint, PlayerEquip>();
            this.m_lstBadges = new List<uint>();
        }

        /// <summary>
        /// Call once at startup. A missing save gets default data and is marked dirty, so the next
        /// LateUpdate writes it. An existing save is parsed, and the daily tasks get a chance to
        /// refresh. In both cases the stored quality and music settings are then pushed to the
        /// resource and sound systems.
        /// </summary>
        public void InitPlayerManager()
        {    
            SupportBehaviour.instance.m_deleOnLateUpdate += OnLateUpdate;
            if (!File.instance.CheckLocalFileExists(FILE_NAME))
            {
                InitData();
                SaveFile();
            }
            else
            {
                List<byte> byteData = new List<byte>(File.instance.LoadLocalFile(FILE_NAME));
                this.Init(byteData);
                PlayerDailyTask.CheckDailyRefresh();
            }
            StaticDataManager.instance.resourcesData.SetDisplayQuality(this.DisplayQuality);
            SoundManager.instance.SetBGSoundToggle(this.MusicToggle);
        }

        private void OnLateUpdate()
        {
            if (m_bNeedSave)
            {
                m_bNeedSave = false;
                File.instance.SaveLocalFile(FILE_NAME, GetBytes());
            }
        }

        /// <summary>
        /// Defaults for a new player: 10000 gold, one starting character selected, the Key
        /// operation type, high quality, music on, and the first scene unlocked. The four
        /// sub-objects are created here because GetBytes calls into them directly.
        /// </summary>
        private void InitData()
        {
            this.Gold = 10000;
            this.m_dicCharacters.Add(4001001, new PlayerCharacter(4001001));
            this.SelectedChatacter = 4001001;
            this.OperationType = eOperationType.eOperationType_Key;
            this.DisplayQuality = eDisplayQuality.eDisplayQuality_High;
            this.MusicToggle = true;
            PlayerScene s = new PlayerScene(1001001);
            s.ChangeState(eSceneType.eSceneType_Unlocked);
            this.m_lstPlayerScenes.Add(s);
            this.PlayerAchievement = new Achievement();
            this.PlayerAchievement.InitData();
            this.PlayerDailyTask = new DailyTask();
            this.PlayerDailyTask.InitData();
            this.PlayerSigninDay = new Signin();
            this.PlayerSigninDay.InitData();
            this.pGuide = new PlayerGuide();
            this.pGuide.InitData();
        }

        /// <summary>
        /// Only marks the state dirty; the file is written on the next OnLateUpdate.
        /// </summary>
        public void SaveFile()
        {
            this.m_bNeedSave = true;
        }

        #region Public Data
        /// <summary>
        /// 金币
        /// </summary>
        public uint Gold { get; private set; }
        /// <summary>
        /// 钻石
        /// </summary>
        public uint Diamond { get; private set; }
        /// <summary>
        /// 最高分
        /// </summary>
        public uint HighScore { get; private set; }
        /// <summary>
        /// 选中角色
        /// </summary>
        public uint SelectedChatacter { get; private set; }
        /// <summary>
        /// 游戏操作模式
        /// </summary>
        public eOperationType OperationType { get; private set; }

        /// <summary>
        /// 是否开启背景音乐
        /// </summary>
        public bool MusicToggle { get; private set; }
        /// <summary>
        /// 画面质量
        /// </summary>
        public eDisplayQuality DisplayQuality { get; private set; }
        /// <summary>
        /// 成就
        /// </summary>
        public Achievement PlayerAchievement { get; private set; }
        /// <summary>
        /// 每日任务
        /// </summary>
        public DailyTask PlayerDailyTask { get; private set; }

        public Signin PlayerSigninDay { get; private set; }

        public PlayerGuide pGuide { get; private set; }

        #endregion

        #region Player Methods

        public void SetHighScore(uint score)
        {
            // Unity assertions only log, so a score that is not higher is still stored.
            Debug.AssertFormat(score > this.HighScore, "score : {0} is not large than {1}", score, this.HighScore);
            this.HighScore = score;
            SaveFile();
        }

        /// <summary>
        /// 金币变化
        /// </summary>
        /// <param name="changeValue">变化数</param>
        /// <param name="isPlus">是否增加</param>
        /// <returns>是否还有足够的金币</returns>
        public bool GoldChange(uint changeValue, bool isPlus = true)
        {
            if (isPlus)
                Gold += changeValue;
            else
            {
                if (Gold < changeValue)
                    Gold = 0;
                else
                    Gold -= changeValue;
            }

            uint id = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnGoldsChange"));
            UIEventHandle.instance.CallEvent(id);
            SaveFile();
            return this.Gold == 0;
        }

        /// <summary>
        /// 钻石变化
        /// </summary>
        /// <param name="changeValue">变化数</param>
        /// <param name="isPlus">是否增加</param>
        /// /// <returns>是否还有足够的钻石</returns>
        public bool DiamondChange(uint changeValue, bool isPlus = true)
        {
            if (isPlus)
                Diamond += changeValue;
            else
            {
                if (Diamond < changeValue)
                    Diamond = 0;
                else
                    Diamond -= changeValue;
            }

            uint id = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("GetEventHandleID", "OnDiamondChange"));
            UIEventHandle.instance.CallEvent(id);

            SaveFile();
            return this.Diamond == 0;
        }

        /// <summary>
        /// 设置画面品质
        /// </summary>
        /// <param name="quality"></param>
        public void SetDisplayQuality(int quality)
        {
            this.DisplayQuality = (eDisplayQuality)quality;
            StaticDataManager.instance.resourcesData.SetDisplayQuality(this.DisplayQuality);
            this.SaveFile();
        }

        public void SetMusicToggle(bool b)
        {
            this.MusicToggle = b;
            SoundManager.instance.SetBGSoundToggle(b);
            this.SaveFile();
        }
   

        /// <summary>
        /// 选择角色
        /// </summary>
        /// <param name="id"></param>
        public void SetSelectedCharacter(uint id)
        {
            // Selection is meant for owned characters only; the assertion logs otherwise, but the
            // ID is still stored.
            Debug.AssertFormat(this.m_dicCharacters.ContainsKey(id), "character : {0} no buy!", id);
            this.SelectedChatacter = id;
            SaveFile();
        }

        /// <summary>
        /// 设置操作类型
        /// </summary>
        /// <param name="t"></param>
        public void SetOperationType(int t)
        {
            this.OperationType = (eOperationType)t;
            SaveFile();
        }

        /// <summary>
        /// Linear search over the item list; -1 means the player holds none of that item.
        /// </summary>
        private int GetItemIndex(uint id)
        {
            for (int i = 0; i < m_lstPlayerItems.Count; i++)
            {
                if (m_lstPlayerItems[i].ItemID == id)
                    return i;
            }
            return -1;
        }
        

        public ushort GetItemCount(uint id)
        {
            int i = GetItemIndex(id);
            if (i == -1)
                return 0;
            else
                return m_lstPlayerItems[i].ItemCount;
        }

        /// <summary>
        /// Adding to an absent item creates a stack at 0, loads its MaxCount, then adds, so the
        /// first grant is capped too. Removing from an absent item does nothing and skips the save.
        /// A removal that empties the stack drops it: count 5 minus 5 returns false and the entry
        /// is removed.
        /// </summary>
        public void ItemChange(uint id, ushort cValue, bool plus)
        {
            int i = GetItemIndex(id);
            if (plus)
            {
                if (i != -1)
                {
                    m_lstPlayerItems[i].ItemChange(cValue, plus);
                }
                else
                {
                    PlayerItem pItem = new PlayerItem(id, 0);
                    pItem.Init();
                    pItem.ItemChange(cValue, plus);
                    m_lstPlayerItems.Add(pItem);
                }
            }
            else
            {
                if (i == -1)
                    return;
                if (!m_lstPlayerItems[i].ItemChange(cValue, plus))
                    m_lstPlayerItems.RemoveAt(i);
            }
            SaveFile();
        }

        /// <summary>
        /// Returns a new array of the IDs, separate from the list.
        /// </summary>
        public uint[] GetItemIDs()
        {
            uint[] temp = new uint[m_lstPlayerItems.Count];
            for (int i = 0; i < temp.Length; i++)
                temp[i] = m_lstPlayerItems[i].ItemID;
            return temp;
        }

        #region Character
        /// <summary>
        /// 角色数量
        /// </summary>
        /// <returns></returns>
        public int GetCharacterCount()
        {
            return this.m_dicCharacters.Count;
        }
        /// <summary>
        /// 是否已拥有角色
        /// </summary>
        /// <param name="id">角色ID</param>
        /// <returns></returns>
        public bool CheckCharacter(uint id)
        {
            return this.m_dicCharacters.ContainsKey(id);
        }

        /// <summary>
        /// 获取角色信息
        /// </summary>
        /// <param name="id">角色ID</param>
        /// <returns></returns>
        public PlayerCharacter GetCharacter(uint id)
        {
            // An unowned ID throws KeyNotFoundException; check with CheckCharacter first.
            return this.m_dicCharacters[id];
        }

        /// <summary>
        /// 购买角色
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool BuyCharacter(uint id)
        {
            // Grants the character without touching currency.
            return GainCharacter(id);
        }

        /// <summary>
        /// 获取角色
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GainCharacter(uint id)
        {
            if (CheckCharacter(id))
                return false;
            this.m_dicCharacters.Add(id, new PlayerCharacter(id));
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Costs the gold price of the next level, converted to diamonds by the Lua function
        /// EquipLevelUpGoldToDiamond. For example, at level 2 the price for level 3 is looked up
        /// and converted; if that exceeds Diamond, nothing changes and false is returned. Being at
        /// max level also returns false.
        /// </summary>
        public bool CharacterLevelUpByDiamond(uint cID)
        {
            if (!CheckCharacter(cID))
                return false;
            if (StaticDataManager.instance.levelExpData.GetMaxLevel(cID) == this.m_dicCharacters[cID].Level)
                return false;
            uint requireGold = StaticDataManager.instance.levelExpData.GetLevelUpRequireGold(cID, (byte)(this.m_dicCharacters[cID].Level+1));
            uint requireDiamond = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("EquipLevelUpGoldToDiamond", requireGold));
            if (requireDiamond > this.Diamond)
                return false;

            this.DiamondChange(requireDiamond, false);
            this.m_dicCharacters[cID].LevelUp();
            // Reports one character level gained to the achievement tracker, keyed by character
            // ID.
            PlayerAchievement.OnAchievement(eAchievementCondition.eAchievementCondition_Character_LevelUp, cID, 1);
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Gold version of the same checks: an unknown character or max level returns false, and
        /// the gold needed for Level+1 must not exceed Gold. After leveling, an analytics event
        /// logs the character ID and the new level.
        /// </summary>
        public bool CharacterLevelUp(uint cID)
        {
            if (!CheckCharacter(cID))
                return false;
            if (StaticDataManager.instance.levelExpData.GetMaxLevel(cID) == this.m_dicCharacters[cID].Level)
                return false;
            uint requireGold = StaticDataManager.instance.levelExpData.GetLevelUpRequireGold(cID, (byte)(this.m_dicCharacters[cID].Level+1));
            if (requireGold > this.Gold)
                return false;

            this.GoldChange(requireGold, false);
            this.m_dicCharacters[cID].LevelUp();
            PlayerAchievement.OnAchievement(eAchievementCondition.eAchievementCondition_Character_LevelUp, cID, 1);
            Dictionary<string, object> a = new Dictionary<string, object>();
            a.Add("CharID", cID.ToString());
            a.Add("CharLv", this.m_dicCharacters[cID].Level.ToString());
            TalkingDataHelper.instance.talkingData.OnEvent("CharacterLevelUp", a);
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Both the character and the equipment must be owned. The character stores the equipment
        /// ID, where 0 means nothing worn.
        /// </summary>
        public bool CharacterWearEquip(uint cID, uint eID)
        {
            if (!CheckCharacter(cID))
                return false;
            if (!CheckEquip(eID))
                return false;
            this.m_dicCharacters[cID].CharacterWearEquip(eID);
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Fails when the character wears nothing, so true means an equipment was actually removed.
        /// </summary>
        public bool CharacterUnwearEquip(uint cID)
        {
            if (!CheckCharacter(cID))
                return false;
            if (this.m_dicCharacters[cID].GetEquip() == 0)
                return false;
            this.m_dicCharacters[cID].CharacterWearEquip(0);
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// slot must be below the character's badge slot count; with 3 slots, valid values are 0 to
        /// 2.
        /// </summary>
        public bool CharacterWearBadge(uint cID, uint bID, byte slot)
        {
            if (!CheckCharacter(cID))
                return false;
            if (!CheckBadge(bID))
                return false;
            if (slot >= this.m_dicCharacters[cID].GetBadgeCount())
                return false;
            this.m_dicCharacters[cID].CharacterWearBagde(bID, slot);
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Clears a slot by writing badge 0; an out-of-range or already empty slot returns false.
        /// </summary>
        public bool CharacterUnwearBadge(uint cID, byte slot)
        {
            if (!CheckCharacter(cID))
                return false;
            if (slot >= this.m_dicCharacters[cID].GetBadgeCount())
                return false;
            if (this.m_dicCharacters[cID].GetBadgeID(slot) == 0)
                return false;
            this.m_dicCharacters[cID].CharacterWearBagde(0, slot);
            this.SaveFile();
            return true;
        }
        
        #endregion

        #region Badge
        public bool CheckBadge(uint bID)
        {
            return this.m_lstBadges.Contains(bID);
        }

        /// <summary>
        /// Grants the badge without touching currency; returns false if it is already owned.
        /// </summary>
        public bool BuyBadge(uint bID)
        {
            return GainBadge(bID);
        }

        private bool GainBadge(uint bID)
        {
            if (CheckBadge(bID))
                return false;
            this.m_lstBadges.Add(bID);
            this.SaveFile();
            return true;
        }

        public uint[] GetBadgeIDs()
        {
            uint[] id = new uint[this.m_lstBadges.Count];
            for (int i = 0; i < id.Length; i++)
                id[i] = this.m_lstBadges[i];
            return id;
        }

        #endregion


        #region Equip
        /// <summary>
        /// 获取已经获得的装备Id列表
        /// </summary>
        /// <returns></returns>
        public uint[] GetEquipIDs()
        {
            uint[] e = new uint[this.m_dicEquips.Count];
            int i = 0;
            foreach (var item in this.m_dicEquips)
                e[i++] = item.Key;
            return e;
        }
        /// <summary>
        /// 是否拥有装备
        /// </summary>
        /// <param name="eID"></param>
        /// <returns></returns>
        public bool CheckEquip(uint eID)
        {
            return this.m_dicEquips.ContainsKey(eID);
        }

        public PlayerEquip GetPlayerEquip(uint id)
        {
            // Throws KeyNotFoundException for an unowned ID; check with CheckEquip first.
            return this.m_dicEquips[id];
        }

        /// <summary>
        /// Called from ProcessShopElement; a duplicate returns false.
        /// </summary>
        private bool GainEquip(uint eID)
        {
            if (CheckEquip(eID))
                return false;
            this.m_dicEquips.Add(eID, new PlayerEquip(eID));
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Same pattern as the diamond character level-up, but using the equipment level and price
        /// tables; the same Lua function converts gold to diamonds.
        /// </summary>
        public bool EquipLevelUpByDiamond(uint eID)
        {
            if (!CheckEquip(eID))
                return false;
            if (StaticDataManager.instance.equipLevelExpData.GetMaxLevel(eID) == this.m_dicEquips[eID].Level)
                return false;
            uint requireGold = StaticDataManager.instance.equipLevelExpData.GetLevelUpRequireGold(eID, (byte)(this.m_dicEquips[eID].Level+1));
            uint requireDiamond = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc("EquipLevelUpGoldToDiamond", requireGold));
            if (requireDiamond > this.Diamond)
                return false;

            this.DiamondChange(requireDiamond, false);
            this.m_dicEquips[eID].LevelUp();
            PlayerAchievement.OnAchievement(eAchievementCondition.eAchievementCondition_Equip_LevelUp, eID, 1);
           
            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Gold level-up for equipment. It fails when the equipment is unowned, at max level, or
        /// the player is short of gold. Afterwards PlayerEquip.LevelUp raises the level and an
        /// analytics event records it.
        /// </summary>
        public bool EquipLevelUp(uint eID)
        {
            if (!CheckEquip(eID))
                return false;
            if (StaticDataManager.instance.equipLevelExpData.GetMaxLevel(eID) == this.m_dicEquips[eID].Level)
                return false;
            uint requireGold = StaticDataManager.instance.equipLevelExpData.GetLevelUpRequireGold(eID, (byte)(this.m_dicEquips[eID].Level+1));
            if (requireGold > this.Gold)
                return false;

            this.GoldChange(requireGold, false);
            this.m_dicEquips[eID].LevelUp();
            PlayerAchievement.OnAchievement(eAchievementCondition.eAchievementCondition_Equip_LevelUp, eID, 1);
            Dictionary<string, object> a = new Dictionary<string, object>();
            a.Add("EquipID", eID.ToString());
            a.Add("EquipLv", this.m_dicEquips[eID].Level.ToString());
            TalkingDataHelper.instance.talkingData.OnEvent("EquipLevelUp", a);

            this.SaveFile();
            return true;
        }

        /// <summary>
        /// Builds an equipment from its debris item. It fails if the equipment is already owned,
        /// has no static record, or has DebrisID 0. With DebrisCount 30 and 25 pieces held it
        /// returns false. With 30 held, all 30 are consumed, the emptied stack is removed, and the
        /// new equipment starts at zero experience.
        /// </summary>
        public bool EquipComposition(uint eID)
        {
            if (CheckEquip(eID))
                return false;
            SingleEquipData sed = StaticDataManager.instance.equipData.GetValue(eID);
            if (sed == null)
                return false;
            if (sed.DebrisID == 0)
                return false;
            ushort debrisCount = this.GetItemCount(sed.DebrisID);
            if (debrisCount < sed.DebrisCount)
                return false;
            this.ItemChange(sed.DebrisID, sed.DebrisCount, false);
            PlayerEquip pe = new PlayerEquip(eID);
            this.m_dicEquips.Add(eID, pe);
            this.SaveFile();
            return true;
        }

        #endregion

        #region Scene
        /// <summary>
        /// 获取场景状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public eSceneType GetSceneState(uint id)
        {
            int i = GetSceneIndex(id);
            if (i == -1)
                return eSceneType.eSceneType_Locked;
            else
                return this.m_lstPlayerScenes[i].GetSceneType();
        }
        /// <summary>
        /// Scenes not yet unlocked report 0 passes.
        /// </summary>
        public uint GetScenePassCount(uint id)
        {
            int i = GetSceneIndex(id);
            if (i == -1)
                return 0;
            else
                return this.m_lstPlayerScenes[i].GetPassCount();
        }
        /// <summary>
        /// 通关
        /// </summary>
        /// <param name="id"></param>
        public void PassScene(uint id, eSceneType type)
        {
            int i = GetSceneIndex(id);
            Debug.AssertFormat(i != -1, "id illegality : {0}", id);
            // Every pass, whatever its result, counts toward the daily task for this scene.
            PlayerDailyTask.OnDailyTask(eDailyTaskCondition.eDailyTaskCondition_Scene_PassTime, id, 1u);
            if (this.m_lstPlayerScenes[i].GetSceneType() == eSceneType.eSceneType_Unlocked)
            {
                PlayerAchievement.OnAchievement(eAchievementCondition.eAchievementCondition_Scene_FirstPass, id, 1);
            }

            int oldStar = 0;
            if (this.m_lstPlayerScenes[i].GetSceneType() != eSceneType.eSceneType_Unlocked)
            {
                oldStar = (int)this.m_lstPlayerScenes[i].GetSceneType() - (int)eSceneType.eSceneType_Pass; //所以的Star信息
            }
            int newStar = (int)type - (int)eSceneType.eSceneType_Pass;
            if (newStar > oldStar)
                PlayerAchievement.OnAchievement(eAchievementCondition.eAchievementCondition_Scene_Star, 0u, (uint)(newStar - oldStar));

            this.m_lstPlayerScenes[i].ChangeState(type);
            this.m_lstPlayerScenes[i].Pass();
            this.SaveFile();
            // Unlocks the next scene by adding it as Unlocked. NextSceneID 0 marks the last scene,
            // and a next scene already in the list is left untouched.
            SingleSceneData sSDate = StaticDataManager.instance.sceneData.GetValue(id);
            uint nextSceneID = sSDate.NextSceneID;
            if (nextSceneID == 0) //最后一个场景
                return ;
            i = GetSceneIndex(nextSceneID);
            if (i != -1)
                return;
            m_lstPlayerScenes.Add(new PlayerScene(nextSceneID));
            this.SaveFile();
        }

             
        /// <summary>
        /// Linear search; returns -1 when the scene has not been unlocked.
        /// </summary>
        private int GetSceneIndex(uint id)
        {
            for (int i = 0; i < this.m_lstPlayerScenes.Count; i++)
            {
                if (this.m_lstPlayerScenes[i].GetID() == id)
                    return i;
            }
            return -1;
        }
        
        #endregion

        /// <summary>
        /// Grants each drop's package element in order, then saves.
        /// </summary>
        public void ProcessSceneDrop(GameDrop drop)
        {
            for (int i = 0; i < drop.GetDropCount(); i++)
            {
                ProcessShopElement(drop.GetDrop(i).PackageElement);
            }
            this.SaveFile();
        }

        /// <summary>
        /// Applies one reward by its type; null and unknown types do nothing. A package fetches a
        /// ShopPackage from the Lua function GetShopPackage and recurses into each element, so
        /// packages may nest, and a null result stops processing. Equipment, badges and characters
        /// already owned are skipped by the Gain methods.
        /// </summary>
        public void ProcessShopElement(ShopPackageElement element)
        {
            if (element == null)
                return;
            switch (element.ShopElementType)
            {
                case eShopElementType.eShopElementType_Diamond:
                    DiamondChange(element.Count);
                    break;
                case eShopElementType.eShopElementType_Gold:
                    GoldChange(element.Count);
                    break;
                case eShopElementType.eShopElementType_Equip:
                    GainEquip(element.ShopData);
                    break;
                case eShopElementType.eShopElementType_Badge:
                    GainBadge(element.ShopData);
                    break;
                case eShopElementType.eShopElementType_Package:
                    object t = LuaManagerHelper.instance.CallLuaFunc("GetShopPackage", element.ShopData);
                    if (t == null)
                        return;
                    ShopPackage package = (ShopPackage)t;
                    for (int i = 0; i < package.GetElementCount(); i++)
                        ProcessShopElement(package.GetElement(i));
                    break;
                case eShopElementType.eShopElementType_Character:
                    GainCharacter(element.ShopData);
                    break;
                case eShopElementType.eShopElementType_Item:
                    ItemChange(element.ShopData, (ushort)element.Count, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 购买商品
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool ShopElement(ShopElement element)
        {
            if (element == null)
                return false;
            switch (element.ShopPriceType)
            {
                case eShopPriceType.eShopPriceType_Gold:
                    if (element.Price > Gold)
                        return false;
                    GoldChange(element.Price, false);
                    break;
                case eShopPriceType.eShopPriceType_Diamond:
                    if (element.Price > Diamond)
                        return false;
                    DiamondChange(element.Price, false);
                    break;
                case eShopPriceType.eShopPriceType_RMB:
                    break;
                default:
                    return false;
            }
            ProcessShopElement(element.PackageElement);
            SaveFile();
            return true;
        }

        #endregion

        #region IByteAble
        /// <summary>
        /// Layout: gold, diamond, high score, selected character, operation type, music toggle and
        /// display quality. These are followed by count-prefixed characters, equipment, badges,
        /// scenes and items, with counts written as int, and then the achievement, daily task,
        /// sign-in and guide blocks. Init(list) reads the same sequence, so any change here needs
        /// the matching change there, or existing save files will be misread.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> byteData = new List<byte>();
            byteData.AddRange(CustomConvert.GetBytes(this.Gold));
            byteData.AddRange(CustomConvert.GetBytes(this.Diamond));
            byteData.AddRange(CustomConvert.GetBytes(this.HighScore));
            byteData.AddRange(CustomConvert.GetBytes(this.SelectedChatacter));
            byteData.AddRange(CustomConvert.GetBytes((int)this.OperationType));
            byteData.AddRange(CustomConvert.GetBytes(this.MusicToggle));
            byteData.AddRange(CustomConvert.GetBytes((int)this.DisplayQuality));
            byteData.AddRange(CustomConvert.GetBytes(this.m_dicCharacters.Count));
            foreach (var item in this.m_dicCharacters)
                byteData.AddRange(item.Value.GetBytes());

            byteData.AddRange(CustomConvert.GetBytes(this.m_dicEquips.Count));
            foreach (var item in m_dicEquips)
                byteData.AddRange(item.Value.GetBytes());

            byteData.AddRange(CustomConvert.GetBytes(this.m_lstBadges.Count));
            for (int i = 0; i < this.m_lstBadges.Count; i++)
                byteData.AddRange(CustomConvert.GetBytes(this.m_lstBadges[i]));

            byteData.AddRange(CustomConvert.GetBytes(this.m_lstPlayerScenes.Count));
            for (int i = 0; i < this.m_lstPlayerScenes.Count; i++)
            {
                byteData.AddRange(this.m_lstPlayerScenes[i].GetBytes());
            }

            byteData.AddRange(CustomConvert.GetBytes(this.m_lstPlayerItems.Count));
            for (int i = 0; i < this.m_lstPlayerItems.Count; i++)
            {
                byteData.AddRange(this.m_lstPlayerItems[i].GetBytes());
            }

            byteData.AddRange(this.PlayerAchievement.GetBytes());
            byteData.AddRange(this.PlayerDailyTask.GetBytes());
            byteData.AddRange(this.PlayerSigninDay.GetBytes());
            byteData.AddRange(this.pGuide.GetBytes());

            return byteData.ToArray();
        }

        /// <summary>
        /// Reads successive values from the front of the list in GetBytes order, and each nested
        /// Init reads its own fields from the same list. Characters and equipment rebuild derived
        /// data with InitData, and items reload MaxCount with Init(), because those values are not
        /// stored. It appends to the collections, so it expects them empty, as after construction.
        /// </summary>
        public void Init(List<byte> list)
        {
            this.Gold = CustomConvert.GetUInt32(list);
            this.Diamond = CustomConvert.GetUInt32(list);
            this.HighScore = CustomConvert.GetUInt32(list);
            this.SelectedChatacter = CustomConvert.GetUInt32(list);
            this.OperationType = (eOperationType)CustomConvert.GetInt32(list);
            this.MusicToggle = CustomConvert.GetBoolean(list);
            this.DisplayQuality = (eDisplayQuality)CustomConvert.GetInt32(list);
            int values = CustomConvert.GetInt32(list);
            PlayerCharacter storeCharacter;
            for (int i = 0; i < values; i++)
            {
                storeCharacter = new PlayerCharacter();
                storeCharacter.Init(list);
                storeCharacter.InitData();
                m_dicCharacters.Add(storeCharacter.ID, storeCharacter);
            }
            PlayerEquip storeEquip;
            int equipCount = CustomConvert.GetInt32(list);
            for (int i = 0; i < equipCount; i++)
            {
                storeEquip = new PlayerEquip();
                storeEquip.Init(list);
                storeEquip.InitData();
                m_dicEquips.Add(storeEquip.ID, storeEquip);
            }

            int badgeCount = CustomConvert.GetInt32(list);
            for (int i = 0; i < badgeCount; i++)
            {
                m_lstBadges.Add(CustomConvert.GetUInt32(list));
            }

            int sceneCount = CustomConvert.GetInt32(list);
            for (int i = 0; i < sceneCount; i++)
            {
                PlayerScene sScene = new PlayerScene();
                sScene.Init(list);
                this.m_lstPlayerScenes.Add(sScene);
            }

            int itemCount = CustomConvert.GetInt32(list);
            for (int i = 0; i < itemCount; i++)
            {
                PlayerItem pItem = new PlayerItem();
                pItem.Init(list);
                pItem.Init();
                m_lstPlayerItems.Add(pItem);
            }

            this.PlayerAchievement = new Achievement();
            this.PlayerAchievement.Init(list);
            this.PlayerDailyTask = new DailyTask();
            this.PlayerDailyTask.Init(list);
            this.PlayerSigninDay = new Signin();
            this.PlayerSigninDay.Init(list);
            this.pGuide = new PlayerGuide();
            this.pGuide.Init(list);
        }
        #endregion
    }
}
