/*
 * Turns the game's static data tables into typed, keyed rows and tracks the player's achievement
 * progress. StaticDataManager.Init loads each table's text through AssetsManager and passes it to
 * a table class built on StaticDataBase. Every row class fills its fields in Init(DataRow) by
 * calling Pull once per column, so the order of those calls must match the table's column order.
 * Init then registers lookup delegates on StaticDataHelp that read the loaded tables.
 * AchievementState copies its static fields from the achievements table, advances progress, pays
 * rewards, and saves only ID, Progress and TaskState as bytes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 经验数据
    /// ID,Level,EquipID,EQUIP_EXP,RequireGold
    /// </summary>
    public class EquipLevelExpData : ExpReuireDataBase<SingleEquipLevelExp>
    {
        /// <summary>
        /// Hands the raw table text to the shared experience base; all level lookups come from
        /// ExpReuireDataBase.
        /// </summary>
        public EquipLevelExpData(string fileData)
            : base(fileData)
        {
        }
    }

    /// <summary>
    /// Rows are keyed by their own row ID, but queries group them by the owner ID from
    /// GetRequireID. Because the dictionary key is not the owner, each query below scans every row.
    /// The new() constraint lets the generic base create row instances without arguments.
    /// </summary>
    public abstract class ExpReuireDataBase<T> : U3DTools.StaticData.StaticDataBase<uint, T> where T : SingleExpRequireBase, new()
    {
        public ExpReuireDataBase(string fileData)
            : base(fileData)
        {
        }

        /// <summary>
        /// 获取与某经验对应的 等级
        /// </summary>
        public byte GetLevel(uint id, uint exp)
        {
            // Keeps the highest Level whose Exp threshold has been reached. An unknown id, or exp
            // below every threshold, returns 0. Example: owner 7 has rows L1/exp 0, L2/exp 100 and
            // L3/exp 250; with exp 180 the L1 and L2 rows qualify and the result is 2. Dictionary
            // order does not matter because only the maximum is kept.
            byte _return = 0;
            foreach (KeyValuePair<uint, T> pair in m_dicData)
            {
                if (pair.Value.GetRequireID() == id)
                {
                    // Both tests are needed: the first checks that the threshold is reached, the
                    // second keeps a lower qualifying row from overwriting a higher one already
                    // found.
                    if (exp >= pair.Value.Exp && _return < pair.Value.Level)
                    {
                        _return = pair.Value.Level;
                    }
                }
            }
            return _return;
        }
   
        /// <summary>
        /// Returns the largest Level among the owner's rows, or 0 if the owner has no rows. Levels
        /// are bytes, so the value is between 0 and 255.
        /// </summary>
        public byte GetMaxLevel(uint id)
        {
            byte _return = 0;
            foreach (KeyValuePair<uint, T> pair in m_dicData)
            {
                if (pair.Value.GetRequireID() == id && pair.Value.Level > _return)
                {
                    _return = pair.Value.Level;
                }
            }
            return _return;
        }
 
        /// <summary>
        /// Returns the gold of the first row whose owner and level both match. A return of 0 can
        /// mean a row costs no gold or that no row matched.
        /// </summary>
        public uint GetLevelUpRequireGold(uint id, byte lv)
        {
            foreach (KeyValuePair<uint, T> pair in m_dicData)
            {
                // Owner and level together select a single row. If the table repeats that pair,
                // whichever duplicate the dictionary enumerates first wins.
                if(pair.Value.GetRequireID() == id && pair.Value.Level == lv)
                    return pair.Value.RequireGold;
            }
            // No row matched the owner and level.
            return 0;
        }

        /// <summary>
        /// Gives the experience threshold for an exact level. GetSpecificCharacter and
        /// GetSpecificEquip use it to create an object at that level. It returns 0 when no row
        /// matches, which yields a level-0 experience value.
        /// </summary>
        public uint GetLevelRequireExp(uint id, byte lv)
        {
            foreach (KeyValuePair<uint, T> pair in m_dicData)
            {
                if (pair.Value.GetRequireID() == id && pair.Value.Level == lv)
                    return pair.Value.Exp;
            }
            return 0;
        }

    }
    /// <summary>
    /// 物品
    /// ID,Icon,Name,Description,MaxCount
    /// </summary>
    public class ItemsData : U3DTools.StaticData.StaticDataBase<uint, SingleItemData>
    {
        public ItemsData(string fileData)
            : base(fileData)
        { }
    }

    /// <summary>语言文件表</summary>
    public class LanguagesData : U3DTools.StaticData.StaticDataBase<uint, SingleLanguageData>
    {
        /// <summary>
        /// Index into each language row's string array. The default of 0 selects the first string
        /// column.
        /// </summary>
        private int m_iLangugeIndex = 0;

        public LanguagesData(string fileData)
            : base(fileData)
        { }

        /// <summary>
        /// The index is not range-checked here. It must be below the string count of every row
        /// later read, or SingleLanguageData.GetString throws IndexOutOfRangeException.
        /// </summary>
        public void SetLanguage(int index)
        {
            m_iLangugeIndex = index;
        }

        public string GetString(uint id)
        {
            // Uses whatever language index was set last, so switching language changes every later
            // lookup without reloading the table.
            return GetValue(id).GetString(m_iLangugeIndex);
        }


    }

    /// <summary>经验文件表</summary>
    public class LevelExpData : ExpReuireDataBase<SingleLevelExp>
    {
        public LevelExpData(string fileData)
            : base(fileData)
        { }


    }

    /// <summary>资源文件表</summary>
    public class ResourcesData : U3DTools.StaticData.StaticDataBase<uint, SingleResourceData>
    {
        /// <summary>显示质量 决定加载哪一档资源</summary>
        private eDisplayQuality m_eDisplayQuality = eDisplayQuality.eDisplayQuality_Low;

        public ResourcesData(string fileData)
            : base(fileData)
        { }

        /// <summary>
        /// Affects every later GetResource and GetIDByName call, including the ID2Name delegate
        /// that StaticDataManager.Init registers, so resource names resolved afterwards come from
        /// the new tier.
        /// </summary>
        public void SetDisplayQuality(eDisplayQuality quality)
        {
            m_eDisplayQuality = quality;
        }

        /// <summary>
        /// Copies the keys into a new array. Their order follows dictionary enumeration, not the
        /// order of the table rows.
        /// </summary>
        public uint[] GetIDs()
        {
            return m_dicData.Keys.ToArray();
        }

        public string GetResource(uint id)
        {
            // Unity's assertion only logs when the id is missing; execution continues into
            // GetValue below.
            UnityEngine.Debug.AssertFormat(m_dicData.ContainsKey(id), "Do not contain key : {0} in resource", id);
            // Picks one of the three path columns for the current tier. An enum value outside
            // these three returns an empty string instead of a path.
            switch (m_eDisplayQuality)
            {
                case eDisplayQuality.eDisplayQuality_High:
                    return GetValue(id).HighResource;
                case eDisplayQuality.eDisplayQuality_Mid:
                    return GetValue(id).MidResource;
                case eDisplayQuality.eDisplayQuality_Low:
                    return GetValue(id).LowResource;
                default :
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reverse lookup compares name only against the current tier's column, so a path from
        /// another tier is not found. It throws when nothing matches. When several rows match, it
        /// returns the first id in result.
        /// </summary>
        public uint GetIDByName(string name)
        {
            uint[] result;
            // The predicate captures both name and the current quality, so the column it checks is
            // chosen when the predicate runs.
            if (m_dicData.TryMatchValue(out result, delegate(SingleResourceData d){
                switch (m_eDisplayQuality)
                {
                    case eDisplayQuality.eDisplayQuality_High:
                        return d.HighResource == name;
                    case eDisplayQuality.eDisplayQuality_Mid:
                        return d.MidResource == name;
                    case eDisplayQuality.eDisplayQuality_Low:
                        return d.LowResource == name;
                    default :
                        return false;
                }
            }))
            {
                // Only the first matching id is returned; any further matches are ignored.
                return result[0];
            }
            // A missing name is treated as an error, not a sentinel id, so callers must be sure
            // the name exists for the current tier.
            throw new System.Exception(string.Format("Cant find any with name : {0}!", name));
        }
    }

    /// <summary>场景文件数据表</summary>
    public class SceneData : U3DTools.StaticData.StaticDataBase<uint, SingleSceneData>
    {
        public SceneData(string fileData)
            : base(fileData)
        { }


    }

    /// <summary>技能文件数据表</summary>
    public class SkillsData : U3DTools.StaticData.StaticDataBase<uint, SingleSkillData>
    {
        public SkillsData(string fileData)
            : base(fileData)
        { }

    }

    /// <summary>
    /// An achievement row is read as ID, Name, Description, condition, condition parameter,
    /// required count, previous ID and reward ID. Its own Init fills the shared task fields in that
    /// order.
    /// </summary>
    public class SingleAchievementData : SingleTaskData
    {
        private uint m_dwPreviousID;
        public uint PreviousID { get { return m_dwPreviousID; } }

        private eAchievementCondition m_eAchievementCondition;
        public eAchievementCondition AchievementCondition { get { return m_eAchievementCondition; } }

        public override void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_dwName);
            dr.Pull(ref m_dwDescription);

            // The generic Pull overload reads the column as an eAchievementCondition enum value.
            dr.Pull<eAchievementCondition>(ref m_eAchievementCondition);
            dr.Pull(ref m_iConditionParam);
            dr.Pull(ref m_dwRequireNum);
            // PreviousID sits between RequireNum and RewardID in the column order. Moving this
            // call would shift every column after it.
            dr.Pull(ref m_dwPreviousID);
            dr.Pull(ref m_dwRewardID);
        }
    }

    /// <summary>
    /// In a daily task row the Group column comes right after Description and before the condition,
    /// a different layout from achievement rows even though both share SingleTaskData fields.
    /// </summary>
    public class SingleDailyTaskData : SingleTaskData
    {
        private eDailyTaskCondition m_eDailyTaskCondition;
        public eDailyTaskCondition DailyTaskCondition { get { return m_eDailyTaskCondition; } }

        private byte m_byGroup;
        public byte Group { get { return m_byGroup; } }

        public override void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_dwName);
            dr.Pull(ref m_dwDescription);

            // Group is a byte, so group values range from 0 to 255.
            dr.Pull(ref m_byGroup);
            dr.Pull<eDailyTaskCondition>(ref m_eDailyTaskCondition);
            dr.Pull(ref m_iConditionParam);
            dr.Pull(ref m_dwRequireNum);
            dr.Pull(ref m_dwRewardID);
        }
    }

    /// <summary>
    /// Shared shape of the experience rows: row ID (the dictionary key), level, experience
    /// threshold and gold cost. Subclasses add the owner column and decide the column order in
    /// Init.
    /// </summary>
    public abstract class SingleExpRequireBase : U3DTools.StaticData.ISingleStaticData<uint>
    {
        protected uint m_dwID;
        protected byte m_byLevel;
        public byte Level { get { return m_byLevel; } }
        protected uint m_dwExp;
        public uint Exp { get { return m_dwExp; } }
        protected uint m_dwRequireGold;
        public uint RequireGold { get { return m_dwRequireGold; } }

        /// <summary>
        /// Returns the owner (character or equipment) that a row belongs to; ExpReuireDataBase
        /// filters every query on it.
        /// </summary>
        public abstract uint GetRequireID();

        public uint GetKey()
        {
            return m_dwID;
        }

        #region ISingleStaticData Members

        public abstract void Init(U3DTools.StaticData.DataRow dr);

        #endregion
    }

    /// <summary>
    /// Shared first four columns for object rows: ID, Name, Description and quality. Subclasses
    /// call base.Init before pulling their own columns, so these four always come first in the
    /// table.
    /// </summary>
    public abstract class ObjectBase : U3DTools.StaticData.ISingleStaticData<uint>
    {
        protected uint m_dwID;
        protected uint m_dwName;
        public uint Name { get { return m_dwName; } }
        protected uint m_dwDescription;
        public uint Description { get { return m_dwDescription; } }

        protected eQuality m_eQuality;
        public eQuality Quality { get { return m_eQuality; } }

        public uint GetKey()
        {
            return m_dwID;
        }

        #region ISingleStaticData Members

        public virtual void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_dwName);
            dr.Pull(ref m_dwDescription);

            // Quality is read through the generic enum overload of Pull.
            dr.Pull<eQuality>(ref m_eQuality);
        }

        #endregion
    }

    /// <summary>角色属性数据</summary>
    public class SingleCharacterAttributeData : SingleAttributeAbleBase
    { }

    /// <summary>
    /// A character row is the four ObjectBase columns followed by model, icon, attribute and badge
    /// count, in that order.
    /// </summary>
    public class SingleCharacterData : ObjectBase
    {
        private uint m_dwModel;
        public uint Model { get { return m_dwModel; } }
        private uint m_dwIcon;
        public uint Icon { get { return m_dwIcon; } }
        private uint m_dwAttribute;
        public uint Attribute { get { return m_dwAttribute; } }
        private byte m_byBadgeCount;
        public byte BadgeCount { get { return m_byBadgeCount; } }


        public override void Init(U3DTools.StaticData.DataRow dr)
        {
            // Must run before the pulls below, because it consumes the first four columns of the
            // row.
            base.Init(dr);
            dr.Pull(ref m_dwModel);
            dr.Pull(ref m_dwIcon);
            dr.Pull(ref m_dwAttribute);
            // Badge count is a byte, which limits it to 0–255.
            dr.Pull(ref m_byBadgeCount);
        }
    }

    /// <summary>资源依赖</summary>
    public class SingleDependencyData : U3DTools.StaticData.ISingleStaticData<uint>
    {
        /// <summary>
        /// Also a public field, so code outside the class can change a row's key after the table
        /// has loaded.
        /// </summary>
        public uint m_dwID;//ResourcesId
        private byte m_byCount;
        public byte Count { get { return m_byCount; } }
        private uint[] m_arrDependencies;
        public uint[] Dependencies { get { return m_arrDependencies; } }

        #region ISingleStaticData Members

        public uint GetKey()
        {
            return m_dwID;
        }

        /// <summary>
        /// A variable-length row: ID, a count, then that many dependency IDs.
        /// </summary>
        public void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            // The count column sets how many more columns follow. Example: count 3 pulls three IDs
            // into slots 0–2; count 0 gives an empty array and pulls nothing more.
            dr.Pull(ref m_byCount);
            m_arrDependencies = new uint[m_byCount];
            for (int i = 0; i < m_byCount; ++i)
            {
                dr.Pull(ref m_arrDependencies[i]);
            }
        }

        #endregion
    }

    /// <summary>
    /// An equipment row is the four ObjectBase columns followed by model, bullet model, default
    /// hand, icon, attribute, debris ID and debris count.
    /// </summary>
    public class SingleEquipData : ObjectBase
    {
        private uint m_dwModel;
        public uint Model { get { return m_dwModel; } }
        private uint m_dwBulletModel;
        public uint BulletModel { get { return m_dwBulletModel; } }
        private eEquipDefaultHand m_eEquipDefaultHand;
        public eEquipDefaultHand EquipDefaultHand { get { return m_eEquipDefaultHand; } }
        private uint m_dwIcon;
        public uint Icon { get { return m_dwIcon; } }
        private uint m_dwAttribute;
        public uint Attribute { get { return m_dwAttribute; } }
        //碎片ID
        private uint m_dwDebrisID;
        public uint DebrisID { get { return m_dwDebrisID; } }
        //碎片数量
        private ushort m_wDebrisCount;
        public ushort DebrisCount { get { return m_wDebrisCount; } }

        public override void Init(U3DTools.StaticData.DataRow dr)
        {
            // Consumes the common columns first so that the equipment columns line up.
            base.Init(dr);
            dr.Pull(ref m_dwModel);
            dr.Pull(ref m_dwBulletModel);
            dr.Pull<eEquipDefaultHand>(ref m_eEquipDefaultHand);
            dr.Pull(ref m_dwIcon);
            dr.Pull(ref m_dwAttribute);
            dr.Pull(ref m_dwDebrisID);
            // Debris count is a ushort, so it ranges from 0 to 65535.
            dr.Pull(ref m_wDebrisCount);
        }
    }

    /// <summary>
    /// 经验数据
    /// ID,Level,EquipID,EQUIP_EXP,RequireGold
    /// </summary>
    public class SingleEquipLevelExp : SingleExpRequireBase
    {
        /// <summary>
        /// The owner column: rows with the same equipment ID form one level curve.
        /// </summary>
        private uint m_dwEquipID;

        public override uint GetRequireID()
        {
            return m_dwEquipID;
        }

        #region ISingleStaticData Members

        /// <summary>
        /// Column order is ID, Level, EquipID, Exp, RequireGold, matching the layout in the class
        /// summary.
        /// </summary>
        public override void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_byLevel);
            dr.Pull(ref m_dwEquipID);
            dr.Pull(ref m_dwExp);
            dr.Pull(ref m_dwRequireGold);
        }

        #endregion
    }

    /// <summary>
    /// 物品
    /// ID,Icon,Name,Description,MaxCount
    /// </summary>
    public class SingleItemData : U3DTools.StaticData.ISingleStaticData<uint>
    {
        //ID
        private uint m_dwID;
        //Icon
        private uint m_dwIcon;
        public uint Icon { get { return m_dwIcon; } }
        //Name
        private uint m_dwName;
        public uint Name { get { return m_dwName; } }
        //Description
        private uint m_dwDescription;
        public uint Description { get { return m_dwDescription; } }
        //MaxCount
        private ushort m_wMaxCount;
        public ushort MaxCount { get { return m_wMaxCount; } }

        #region ISingleStaticData Members

        /// <summary>
        /// The row ID is the dictionary key the table uses.
        /// </summary>
        public uint GetKey()
        {
            return m_dwID;
        }

        /// <summary>
        /// Columns are pulled in the same order as the layout in the class summary: ID, Icon, Name,
        /// Description, MaxCount.
        /// </summary>
        public void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_dwIcon);
            dr.Pull(ref m_dwName);
            dr.Pull(ref m_dwDescription);
            dr.Pull(ref m_wMaxCount);
        }

        #endregion
    }

    /// <summary>
    /// A language row holds one ID and a variable number of translations of the same text, one per
    /// language index.
    /// </summary>
    public class SingleLanguageData : U3DTools.StaticData.ISingleStaticData<uint>
    {
        private uint m_dwID;
        private byte m_byCount;
        private string[] m_arrContents;

        #region ISingleStaticData Members

        public uint GetKey()
        {
            return m_dwID;
        }

        /// <summary>
        /// The index is not checked against the row's count; an index at or past it throws.
        /// </summary>
        public string GetString(int index)
        {
            return m_arrContents[index];
        }

        public void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_byCount);
            // Example: a count of 2 reads two strings, so indexes 0 and 1 are valid and index 2
            // throws.
            m_arrContents = new string[m_byCount];
            for (int i = 0; i < m_byCount; ++i) dr.Pull(ref m_arrContents[i]);
        }

        #endregion
    }

    /// <summary>
    /// Character level curve. Its layout matches SingleEquipLevelExp, except that the third column
    /// is the owning character ID.
    /// </summary>
    public class SingleLevelExp : SingleExpRequireBase
    {
        private uint m_dwCharacterID;

        public override uint GetRequireID()
        {
            return m_dwCharacterID;
        }

        #region ISingleStaticData Members

        /// <summary>
        /// Column order is ID, Level, CharacterID, Exp, RequireGold.
        /// </summary>
        public override void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_byLevel);
            dr.Pull(ref m_dwCharacterID);
            dr.Pull(ref m_dwExp);
            dr.Pull(ref m_dwRequireGold);
        }

        #endregion
    }

    /// <summary>
    /// A resource row holds one ID and three alternative paths; ResourcesData chooses which path to
    /// use from the display quality.
    /// </summary>
    public class SingleResourceData : U3DTools.StaticData.ISingleStaticData<uint>
    {
        /// <summary>
        /// The key is a public field, unlike the other columns, so outside code can change it after
        /// loading.
        /// </summary>
        public uint m_dwID;
        private string m_szHighResource;
        public string HighResource { get { return m_szHighResource; } }
        private string m_szMidResource;
        public string MidResource { get { return m_szMidResource; } }
        private string m_szLowResource;
        public string LowResource { get { return m_szLowResource; } }

        public uint GetKey()
        {
            return m_dwID;
        }

        #region ISingleStaticData Members

        /// <summary>
        /// The high, mid and low path columns are read in that order after the ID.
        /// </summary>
        public void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_szHighResource);
            dr.Pull(ref m_szMidResource);
            dr.Pull(ref m_szLowResource);
        }

        #endregion
    }

    public class SingleSceneData : U3DTools.StaticData.ISingleStaticData<uint>
    {
        /// <summary>
        /// Fixes the number of star parameter columns. Every scene row has exactly this many
        /// between the star icon and the tip resource.
        /// </summary>
        public const int STAR_COUNT = 3;

        private uint m_dwID;

        private uint m_dwName;
        public uint Name { get { return m_dwName; } }

        private uint m_dwDescription;
        public uint Description { get { return m_dwDescription; } }

        private uint m_dwShowPicID;
        public uint ShowPicID { get { return m_dwShowPicID; } }

        private uint m_dwStartBranchID;
        public uint StartBranchID { get { return m_dwStartBranchID; } }

        private uint m_dwNextSceneID;
        public uint NextSceneID { get { return m_dwNextSceneID; } }

        private uint m_dwRecommendAttack;
        public uint RecommendAttack { get { return m_dwRecommendAttack; } }

        private eStarCondition m_eStarCondition;
        public eStarCondition StarCondition { get { return m_eStarCondition; } }

        private uint m_dwStarIcon;
        public uint StarIcon { get { return m_dwStarIcon; } }

        private uint[] m_arrStarParam;
        /// <summary>
        /// Valid indexes are 0 to STAR_COUNT − 1; anything else throws.
        /// </summary>
        public uint GetStarParam(int index) { return m_arrStarParam[index]; }
        /// <summary>
        /// Returns the row's own array, so writing to it changes the loaded table for every caller.
        /// </summary>
        public uint[] GetStarParams() { return m_arrStarParam; }

        private uint m_dwIDTipResource;
        public uint IDTipResource { get { return m_dwIDTipResource; } }

        private ushort m_wTipNum;
        public ushort TipNum { get { return m_wTipNum; } }

        #region ISingleStaticData Members

        public uint GetKey()
        {
            return m_dwID;
        }

        /// <summary>
        /// Column order: ID, Name, Description, picture, start branch, next scene, recommended
        /// attack, star condition, star icon, three star params, tip resource and tip count.
        /// </summary>
        public void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_dwName);
            dr.Pull(ref m_dwDescription);
            dr.Pull(ref m_dwShowPicID);
            dr.Pull(ref m_dwStartBranchID);
            dr.Pull(ref m_dwNextSceneID);
            dr.Pull(ref m_dwRecommendAttack);
            dr.Pull<eStarCondition>(ref m_eStarCondition);
            dr.Pull(ref m_dwStarIcon);
            // A new array is created on every Init, so re-initialising a row never keeps old star
            // values.
            m_arrStarParam = new uint[STAR_COUNT];
            // Pulls exactly STAR_COUNT columns. Changing the constant shifts how the tip columns
            // that follow are read.
            for (int i = 0; i < STAR_COUNT; ++i) dr.Pull(ref m_arrStarParam[i]);
            dr.Pull(ref m_dwIDTipResource);
            dr.Pull(ref m_wTipNum);
        }

        #endregion
    }

    public class SingleSkillData : U3DTools.StaticData.ISingleStaticData<uint>
    {
        public const int PARAM_NUM = 2;

        private uint m_dwID;

        private uint m_dwName;
        public uint Name { get { return m_dwName; } }

        private uint m_dwDescription;
        public uint Description { get { return m_dwDescription; } }

        private uint m_dwIcon;
        public uint Icon { get { return m_dwIcon; } }

        private eSkillType m_eSkillType;
        public eSkillType SkillType { get { return m_eSkillType; } }

        private uint m_dwDuration;
        public uint Duration { get { return m_dwDuration; } }

        private uint m_dwCooldown;
        public uint Cooldown { get { return m_dwCooldown; } }

        #region ISingleStaticData Members

        public uint GetKey()
        {
            return m_dwID;
        }

        /// <summary>
        /// Columns are read in the order ID, Name, Description, Icon, skill type, Duration,
        /// Cooldown; the skill type goes through the generic enum overload.
        /// </summary>
        public void Init(U3DTools.StaticData.DataRow dr)
        {
            dr.Pull(ref m_dwID);
            dr.Pull(ref m_dwName);
            dr.Pull(ref m_dwDescription);
            dr.Pull(ref m_dwIcon);
            dr.Pull<eSkillType>(ref m_eSkillType);
            dr.Pull(ref m_dwDuration);
            dr.Pull(ref m_dwCooldown);
        }

        #endregion
    }

    /// <summary>
    /// Fields shared by achievement and daily task rows. Each subclass pulls them in its own column
    /// order, which is why Init stays abstract.
    /// </summary>
    public abstract class SingleTaskData : U3DTools.StaticData.ISingleStaticData<uint>
    {
        protected uint m_dwID;

        protected uint m_dwName;
        public uint Name { get { return m_dwName; } }

        protected uint m_dwDescription;
        public uint Description { get { return m_dwDescription; } }

        /// <summary>
        /// The only signed column. AchievementState copies it into RequireParam and compares it
        /// with the caller's parameter.
        /// </summary>
        protected int m_iConditionParam;
        public int ConditionParam { get { return m_iConditionParam; } }

        protected uint m_dwRequireNum;
        public uint RequireNum { get { return m_dwRequireNum; } }

        protected uint m_dwRewardID;
        public uint RewardID { get { return m_dwRewardID; } }

        public uint GetKey()
        {
            return m_dwID;
        }

        #region ISingleStaticData Members

        public abstract void Init(U3DTools.StaticData.DataRow dr);

        #endregion
    }

    /// <summary>静态数据管理器</summary>
    public class StaticDataManager
    {
        /// <summary>静态数据表： 资源</summary>
        private const string m_szResourcesFileName = "Table/Resources";
        /// <summary>静态数据表： 依赖</summary>
        private const string m_szDependencyFileName = "Table/AssetDependency";
        /// <summary>静态数据表： 语言</summary>
        private const string m_szLanguageFileName = "Table/Language";
        /// <summary>静态数据表： 角色</summary>
        private const string m_szCharactorFileName = "Table/Character";
        //角色属性
        private const string m_szCharacterAttributeFileName = "Table/CharacterAttribute";
        /// <summary>静态数据表： 装备</summary>
        private const string m_szEquipFileName = "Table/Equip";
        //装备属性
        private const string m_szEquipAttributesFileName = "Table/EquipAttribute";
        /// <summary>静态数据表： 角色等级</summary>
        private const string m_szCharacterLevelFileName = "Table/CharacterLevel";
        //装备等级
        private const string m_szEquipLevelFileName = "Table/EquipLevel";
        //物品
        private const string m_szItemFileName = "Table/Item";
        /// <summary>静态数据表： 场景</summary>
        private const string m_szSceneFileName = "Table/Scene";
        /// <summary>静态数据表： 技能</summary>
        private const string m_szSkillFileName = "Table/Skills";
        /// <summary>静态数据表 成就</summary>
        private const string m_szAchievementFileName = "Table/Achievement";
        /// <summary>静态数据表 每日任务</summary>
        private const string m_szDailyTaskFileName = "Table/DailyTask";
        /// <summary>静态数据表 中建筑</summary>
        private const string m_szMidBuildingFileName = "Table/MidBuilding";

        /// <summary>静态数据表 路线</summary>
        private const string m_szBranchFileName = "Table/Map/Branch";
        /// <summary>静态数据表 地图网格</summary>
        private const string m_szMapGridFileName = "Table/Map/MapGrid";
        /// <summary>静态数据表 网格由什么主题填充</summary>
        private const string m_szGridStyleFileName = "Table/Map/GridStyle";
        /// <summary>静态数据表 网格对于的 格子集合</summary>
        private const string m_szGridSetFileName = "Table/Map/GridBlock/GridBlock_{0}";

        /// <summary>静态数据表 称号</summary>
        private const string m_szBadgeFileName = "Table/Badge";
        /// <summary>静态数据表 属性</summary>
        private const string m_szAttributeFileName = "Table/Attribute";

        /// <summary>
        /// The instance is created on first access to the property below; the private constructor
        /// prevents other instances.
        /// </summary>
        private static StaticDataManager m_instance = null;
        public static StaticDataManager instance
        {
            get
            {
                if (m_instance == null) m_instance = new StaticDataManager();
                return m_instance;
            }
        }

        private StaticDataManager() { }

        /// <summary>
        /// Set only on the last step of Init, so it stays false if any table fails to load.
        /// </summary>
        private bool m_bInited = false;

        /// <summary>资源数据表</summary>
        public ResourcesData resourcesData { get; private set; }
        /// <summary>资源依赖数据表</summary>
        public DependencyData dependencyData { get; private set; }
        /// <summary>角色数据表</summary>
        public CharactersData charactersData { get; private set; }
        /// <summary>技能数据表</summary>
        public SkillsData skillsData { get; private set; }
        /// <summary>语言数据表</summary>
        public LanguagesData languagesData { get; private set; }
        /// <summary>等级经验数据表</summary>
        public LevelExpData levelExpData { get; private set; }
        /// <summary>装备数据表</summary>
        public EquipData equipData { get; private set; }
        /// <summary>装备属性数据表</summary>
        public EquipAttributes equipAttributes { get; private set; }
        /// <summary>关卡数据表</summary>
        public SceneData sceneData { get; private set; }
        /// <summary>物品信息</summary>
        public ItemsData itemsData { get; private set; }
        /// <summary>装备经验数据表</summary>
        public EquipLevelExpData equipLevelExpData { get; private set; }
        /// <summary>角色属性数据表</summary>
        public CharacterAttributesData characterAttributesData { get; private set; }
        //成就表
        public AchievementsData achievementsData { get; private set; }
        //每日任务表
        public DailyTasksData dailyTasksData { get; private set; }
        public MidBuildingData midBuildingData { get; private set; }


        public BranchsData branchsData { get; private set; }
        public MapGridsData mapGridsData { get; private set; }
        /// <summary>
        /// Holds one grid block table per map grid ID, filled by Init from per-grid files.
        /// </summary>
        public Dictionary<uint, GridObjectSetsData> gridSets { get; private set; }
        public GridStylesData gridStylesData { get; private set; }

        //称号表
        public BadgesData badgesData { get; private set; }

        //属性表
        public AttributesData attributesData { get; private set; }

        /// <summary>
        /// 初始化数据表
        /// </summary>
        public bool Init()
        {
            // Each table is built from text loaded through AssetsManager. mapGridsData must exist
            // before the grid block loop below, which reads its IDs.
            resourcesData = new ResourcesData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szResourcesFileName));
            dependencyData = new DependencyData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szDependencyFileName));
            charactersData = new CharactersData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szCharactorFileName));
            skillsData = new SkillsData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szSkillFileName));
            languagesData = new LanguagesData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szLanguageFileName));
            levelExpData = new LevelExpData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szCharacterLevelFileName));
            equipData = new EquipData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szEquipFileName));
            equipAttributes = new EquipAttributes(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szEquipAttributesFileName));
            sceneData = new SceneData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szSceneFileName));
            itemsData = new ItemsData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szItemFileName));
            equipLevelExpData = new EquipLevelExpData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szEquipLevelFileName));
            characterAttributesData = new CharacterAttributesData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szCharacterAttributeFileName));
            achievementsData = new AchievementsData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szAchievementFileName));
            dailyTasksData = new DailyTasksData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szDailyTaskFileName));
            midBuildingData = new MidBuildingData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szMidBuildingFileName));
            branchsData = new BranchsData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szBranchFileName));
            mapGridsData = new MapGridsData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szMapGridFileName));
            gridStylesData = new GridStylesData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szGridStyleFileName));

            badgesData = new BadgesData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szBadgeFileName));
            attributesData = new AttributesData(U3DTools.Assets.AssetsManager.instance.LoadFileText(m_szAttributeFileName));

            // Built afresh on every Init call, so calling Init again drops earlier grid sets.
            gridSets = new Dictionary<uint, GridObjectSetsData>();
            // The map grid IDs decide which grid block files to load: for example, ID 12 becomes
            // "Table/Map/GridBlock/GridBlock_12".
            uint[] ids = mapGridsData.GetIDs();
            for (int i = 0; i < ids.Length; ++i)
            {
                try
                {
                    GridObjectSetsData data = new GridObjectSetsData(U3DTools.Assets.AssetsManager.instance.LoadFileText(string.Format(m_szGridSetFileName, ids[i])));
                    // Dictionary.Add throws on a duplicate key, so a repeated map grid ID stops
                    // Init here.
                    gridSets.Add(ids[i], data);
                }
                catch
                {
                    // Logs which grid ID failed, then rethrows, so Init aborts without registering
                    // the delegates or setting m_bInited.
                    Debug.LogErrorFormat("Load set file error : {0}", ids[i]);
                    throw;
                }
            }

            // These delegates let StaticDataHelp resolve names and dependencies through this
            // manager's tables. They read the tables when called, so they reflect later quality
            // changes.
            U3DTools.Utility.StaticDataHelp.instance.ID2Name = GetResourceNameByID;

            U3DTools.Utility.StaticDataHelp.instance.GetDependency = GetAssetDependency;

            U3DTools.Utility.StaticDataHelp.instance.GetDependent = GetAssetDependent;

            m_bInited = true;

            // Returns true whenever Init finishes; failures surface as exceptions, never as false.
            return true;
        }

        /// <summary>
        /// 获取指定等级和 ID 的  主角
        /// </summary>
        public PlayerCharacter GetSpecificCharacter(uint id, byte lv)
        {
            // Uses the experience threshold for the requested level. A missing level row yields 0
            // experience.
            uint exp = levelExpData.GetLevelRequireExp(id, lv);
            return new PlayerCharacter(id, exp);
        }

        public PlayerEquip GetSpecificEquip(uint id, byte lv)
        {
            // Equipment counterpart of GetSpecificCharacter, using the equipment level curve.
            uint exp = equipLevelExpData.GetLevelRequireExp(id, lv);
            return new PlayerEquip(id, exp);
        }

        public PlayerBadge GetBadge(uint id)
        {
            return new PlayerBadge(id);
        }

        /// <summary>
        /// Follows the current display quality, so the same ID can resolve to a different path
        /// after SetDisplayQuality.
        /// </summary>
        private string GetResourceNameByID(uint id)
        {
            return resourcesData.GetResource(id);
        }

        private uint[] GetAssetDependency(uint id)
        {
            // Returns the row's own array, so callers share it with the table.
            return dependencyData.GetValue(id).Dependencies;
        }

        public uint[] GetAssetDependent(uint id)
        {
            return dependencyData.GetDependentIDs(id);
        }

        private void CheckInitState()
        {
            Debug.Assert(m_bInited, "Init first!");
        }
    }

    /// <summary>
    /// Tracks one achievement chain. When a reward is taken, ID moves to the next achievement and
    /// progress carries over.
    /// </summary>
    public class AchievementState : ActiveTaskStateBase
    {
        /// <summary>
        /// Filled by InitTaskData. Until that runs it keeps the enum's default value, which
        /// CanChange and ChangeProgress both read.
        /// </summary>
        private eAchievementCondition m_eAchievementCondition;

        public AchievementState()
            : base()
        { }

        /// <summary>
        /// Sets only ID and TaskState through the base constructor; the static fields stay empty
        /// until InitTaskData runs.
        /// </summary>
        public AchievementState(uint id)
            : base(id)
        { }

        /// <summary>
        /// 是否达到成就指标 可以设置 进度跟成就状态
        /// </summary>
        public bool CanChange(eAchievementCondition condition, uint _param)
        {
            //如果不是相同的条件 那么 不需要修改
            if (condition != m_eAchievementCondition) return false;
            // For these four conditions a nonzero RequireParam must equal the supplied parameter.
            // Other conditions accept any parameter once the condition matches. Example:
            // RequireParam 5 with _param 3 returns false; RequireParam 0 accepts 3.
            switch (m_eAchievementCondition)
            {
                case eAchievementCondition.eAchievementCondition_Scene_FirstPass:
                case eAchievementCondition.eAchievementCondition_MonsterKill:
                case eAchievementCondition.eAchievementCondition_Character_LevelUp:
                case eAchievementCondition.eAchievementCondition_Equip_LevelUp:
                    //如果需要的参数为 0 那么任何参数 都无所谓,如果需要 参数那么判断这两个参数
                    if (RequireParam != 0 && _param != RequireParam) return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// ID must exist in the achievements table. Name, description, targets and reward are
        /// refreshed from it, and Progress and TaskState are left unchanged.
        /// </summary>
        public override void InitTaskData()
        {
            //直接初始化 数据 以防修改
            SingleAchievementData data = StaticDataManager.instance.achievementsData.GetValue(ID);
            Name = data.Name;
            Description = data.Description;
            RequireNum = data.RequireNum;
            RequireParam = data.ConditionParam;
            m_eAchievementCondition = data.AchievementCondition;
            RewardID = data.RewardID;
        }

        /// <summary>
        /// Calls the Lua function AchievementReward with RewardID. The cast throws if Lua returns
        /// an object that is not a GameDrop.
        /// </summary>
        protected override GameDrop GetTaskReward()
        {
            return (GameDrop)U3DTools.Utility.LuaManagerHelper.instance.CallLuaFunc("AchievementReward", new object[] { RewardID });
        }

        /// <summary>
        /// The base refuses changes once the reward has been obtained. Additive conditions add
        /// progress; with a nonzero RequireParam the two Infinity conditions keep the best value
        /// instead. Example: Progress 300, input 250 keeps 300; input 400 sets 400.
        /// </summary>
        public override bool ChangeProgress(uint progress)
        {
            if (!base.ChangeProgress(progress)) return false;
            switch (m_eAchievementCondition)
            {
                //下面 五个 都只是  + 进度
                case eAchievementCondition.eAchievementCondition_Scene_FirstPass:
                case eAchievementCondition.eAchievementCondition_Scene_Star:
                case eAchievementCondition.eAchievementCondition_MonsterKill:
                case eAchievementCondition.eAchievementCondition_Character_LevelUp:
                case eAchievementCondition.eAchievementCondition_Equip_LevelUp:
                    Progress += progress;
                    break;
                //下面两个 如果需要的参数为0 那么进度 + 否则 进度 等于 参数
                case eAchievementCondition.eAchievementCondition_Infinity_RunDistance:
                case eAchievementCondition.eAchievementCondition_Infinity_GoldCollect:
                    if (RequireParam == 0) Progress += progress;
                    else if (progress > Progress) Progress = progress;
                    break;
            }
            // Checked after every accepted change, including conditions that matched no case;
            // reaching RequireNum marks the task complete.
            if (Progress >= RequireNum)
            {
                TaskState = eTaskState.eTaskState_Complete;
            }
            return true;
        }

        /// <summary>
        /// The base pays the reward only in the Complete state. The task then either advances to
        /// the next achievement or becomes Obtain, and the player file is saved in both cases.
        /// </summary>
        public override bool GetReward()
        {
            if (!base.GetReward()) return false;
            //完成成就 统计一次
            U3DTools.Utility.TalkingDataHelper.instance.talkingDataMission.OnCompleted(string.Format("Ach_{0}", ID));
            uint next;
            if (StaticDataManager.instance.achievementsData.GetNextAchievementID(ID, out next))
            {
                ID = next;
                InitTaskData();
                // Progress carries over into the next achievement, so it can complete at once.
                // Example: progress 120 with a next RequireNum of 100 gives Complete.
                TaskState = (Progress >= RequireNum ? eTaskState.eTaskState_Complete : eTaskState.eTaskState_Progress);
                //新的任务 开始 计算时间
                U3DTools.Utility.TalkingDataHelper.instance.talkingDataMission.OnBegin(string.Format("Ach_{0}", ID));
            }
            else
            {
                TaskState = eTaskState.eTaskState_Obtain;
            }
            // Saves after the state change, so the new ID and state are the ones persisted.
            PlayerManager.instance.SaveFile();
            return true;
        }
    }

    /// <summary>
    /// 激活 的 任务状态
    /// </summary>
    public abstract class ActiveTaskStateBase : U3DTools.Assets.IByteAble, U3DTools.Assets.IConvertAble
    {
        /// <summary>对于新的 任务 初始化 其他参数</summary>
        public abstract void InitTaskData();

        /// <summary>
        /// Leaves every property at its default. Init(List&lt;byte&gt;) restores only ID, Progress
        /// and TaskState, so InitTaskData is needed afterwards for the static fields.
        /// </summary>
        public ActiveTaskStateBase()
        { }

        public ActiveTaskStateBase(uint id)
            : this()
        {
            ID = id;
            // A task created from an ID starts in progress, never complete, whatever its Progress
            // holds.
            TaskState = eTaskState.eTaskState_Progress;
        }

        /// <summary>任务 ID</summary>
        public uint ID { get; protected set; }
        /// <summary>完成多少</summary>
        public uint Progress { get; protected set; }
        /// <summary>任务状态</summary>
        public eTaskState TaskState { get; protected set; }

        /// <summary>任务名字</summary>
        public uint Name { get; protected set; }
        /// <summary>任务描述 ID</summary>
        public uint Description { get; protected set; }
        /// <summary>需要多少完成</summary>
        public uint RequireNum { get; protected set; }
        /// <summary>达到条件 还需提供的 参数</summary>
        public int RequireParam { get; protected set; }
        /// <summary>任务完成后获取奖励 ID</summary>
        public uint RewardID { get; protected set; }

        protected abstract GameDrop GetTaskReward();

        /// <summary>更改进度</summary>
        /// <param name="progress">如果改变进度的话设置这个参数，如果不是为 0</param>
        public virtual bool ChangeProgress(uint progress)
        {
            // Only the Obtain state blocks changes. Subclasses apply the change after this returns
            // true.
            if (TaskState == eTaskState.eTaskState_Obtain) return false;
            return true;
        }

        public virtual bool GetReward()
        {
            // A reward can be claimed only after progress has reached RequireNum and the task is
            // marked Complete.
            if (TaskState != eTaskState.eTaskState_Complete) return false;
            // The drop is processed here, before the subclass changes the task state.
            PlayerManager.instance.ProcessSceneDrop(GetTaskReward());
            return true;
        }

        #region IByteAble Members

        /// <summary>
        /// Writes ID, Progress, then TaskState as an int. Init(List&lt;byte&gt;) must read the
        /// values in this same order.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> _list = new List<byte>();

            _list.AddRange(U3DTools.Assets.CustomConvert.GetBytes(ID));
            _list.AddRange(U3DTools.Assets.CustomConvert.GetBytes(Progress));
            _list.AddRange(U3DTools.Assets.CustomConvert.GetBytes((int)TaskState));

            return _list.ToArray();
        }

        #endregion

        #region IConvertAble Members

        /// <summary>
        /// Mirrors GetBytes: two uint reads, then an int cast back to eTaskState. Name, RequireNum
        /// and the other static fields are not restored here.
        /// </summary>
        public void Init(List<byte> list)
        {
            ID = U3DTools.Assets.CustomConvert.GetUInt32(list);
            Progress = U3DTools.Assets.CustomConvert.GetUInt32(list);
            TaskState = (eTaskState)U3DTools.Assets.CustomConvert.GetInt32(list);
        }

        #endregion
    }
}
