/*
 * Shared enumerations for scenes, tasks, achievements, attributes, shop goods, grid objects,
 * items, effects, input and dialogs. A member without an explicit value is one more than the
 * member before it, so inserting a member changes every value after it within that enum.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// Scene modes: normal levels and the infinity mode.
    /// </summary>
    public enum eGameSceneType
    {
        eGameSceneType_None = 0,
        eGameSceneType_Normal,
        eGameSceneType_Infinity,
    }

    /// <summary>
    /// Progress of one scene, ordered from locked through passed to one, two and three stars.
    /// </summary>
    public enum eSceneType
    {
        eSceneType_None,
        eSceneType_Locked,
        eSceneType_Unlocked,
        eSceneType_Pass,
        eSceneType_OneStars,
        eSceneType_TwoStars,
        eSceneType_ThreeStars,
    }

    //任务状态
    public enum eTaskState
    {
        /// <summary>
        /// DailyTaskState moves a task to Complete once its progress meets the requirement, and to
        /// Obtain when its reward is taken.
        /// </summary>
        eTaskState_None = 0,
        eTaskState_Progress,    //正在进行
        eTaskState_Complete,    //已完成，未领取奖励
        eTaskState_Obtain,      //已领取奖励
    }
    //成就条件
    public enum eAchievementCondition
    {
        eAchievementCondition_None = 0,
        eAchievementCondition_Scene_FirstPass,    //场景通关
        eAchievementCondition_Scene_Star,     //场景结算星级
        eAchievementCondition_Infinity_RunDistance,   //无尽模式奔跑距离
        eAchievementCondition_Infinity_GoldCollect,   //无尽模式单次吸金数
        eAchievementCondition_MonsterKill,  //怪物击杀数
        eAchievementCondition_Character_LevelUp,    //角色升级
        eAchievementCondition_Equip_LevelUp,    //装备升级
    }
    //角色属性类型
    public enum eAttributeType
    {
        eAttributeType_None = 0,
        eAttributeType_Energy,      //当前能量
        eAttributeType_MaxEnergy,   //最大能量
        eAttributeType_Attack,      //攻击力
        eAttributeType_Critical,    //暴击率
        eAttributeType_ClearGold,   //吸金数
        eAttributeType_ClearScore,  //吸分数
        eAttributeType_Revive,      //复活
    }

    //每日任务的条件
    public enum eDailyTaskCondition
    {
        /// <summary>
        /// Values are explicit and skip 2 and 4, so each member keeps its number whatever is added.
        /// DailyTaskState.CanChange checks an extra parameter only for Scene_PassTime and
        /// Boss_Kill.
        /// </summary>
        eDailyTaskCondition_None = 0,
        eDailyTaskCondition_Infinity_RunTime = 1,   //无尽跑时间
        eDailyTaskCondition_Infinity_RunDistance_NoInjury = 3,  //无尽跑无伤距离
        eDailyTaskCondition_Infinity_GoldCollect = 5,   //无尽跑吸金数额
        eDailyTaskCondition_Scene_PassTime = 6,     //场景通关
        eDailyTaskCondition_Boss_Kill = 7,          //野Boss击杀
    }

    /// <summary>
    /// Quantities a star condition can refer to.
    /// </summary>
    public enum eStarCondition
    {
        eStarCondition_None = 0,
        eStarCondition_Gold,        //吸金数
        eStarCondition_Score,       //分数
        eStarCondition_Injure,      //受击数
        eStarCondition_MonsterKill, //击杀怪物数
        eStarCondition_ObstacleKill,//击杀建筑数
        eStarCondition_ComboCount,    //连击数
    }

    /// <summary>
    /// Kinds of goods a shop entry can hold.
    /// </summary>
    public enum eShopElementType
    {
        eShopElementType_None = 0,
        eShopElementType_Diamond,       //钻石
        eShopElementType_Gold,          //金币
        eShopElementType_Equip,
        eShopElementType_Badge,
        eShopElementType_Package,
        eShopElementType_Character,
        eShopElementType_Item,
    }
    /// <summary>
    /// Currency a shop price is paid in; RMB is real money.
    /// </summary>
    public enum eShopPriceType
    {
        eShopPriceType_None = 0,
        eShopPriceType_RMB,
        eShopPriceType_Diamond,
        eShopPriceType_Gold,
    }

    /// <summary>
    /// 游戏网格对象类型
    /// </summary>
    public enum eGridObjectType
    {
        /// <summary>
        /// Kinds of objects placed on the game grid, from ground and walls to portals, bosses and
        /// object sets.
        /// </summary>
        eGridObjectType_None = 0,   //公共类型
        eGridObjectType_Plane,  //地面
        eGridObjectType_Obstacle,  //障碍物
        eGridObjectType_Item,  //道具
        eGridObjectType_Trigger,  //触发器
        eGridObjectType_Wall,  //墙面
        eGridObjectType_Bottom,  //底面
        eGridObjectType_Portal,  //传送门
        eGridObjectType_BreakAble,  //可摧毁(需血量值)
        eGridObjectType_Boss,  //Boss
        eGridObjectType_ObjectSet,  //物体集合
    }

    /// <summary>
    /// Members use the eSkillValueType prefix although the enum is eSkillType.
    /// </summary>
    public enum eSkillType
    {
        eSkillValueType_None = 0,   //默认公共类型
        eSkillValueType_Magnet,   //磁铁
        eSkillValueType_Shield,   //护盾
    }

    /// <summary>
    /// Unlike the other enums, members here carry no prefix.
    /// </summary>
    public enum eItemType
    {
        None = 0,
        SmallGold,
        BigGold,
        Energy,
        DoubleGold,
        Magnet,
        RushShield,
    }

    /// <summary>
    /// Grades run from S as 1 down to D as 5.
    /// </summary>
    public enum eQuality
    {
        eQuality_None = 0,
        eQuality_S,
        eQuality_A,
        eQuality_B,
        eQuality_C,
        eQuality_D,
    }

    /// <summary>
    /// Text effects for left and right walls, combos, obstacles, and organ jump and ring events.
    /// </summary>
    public enum eEffectShowType {
        eEffectShowType_None = 0,
        eEffectShowType_eff_show_LWallText,
        eEffectShowType_eff_show_RWallText,
        eEffectShowType_eff_show_ComboText,
        eEffectShowType_eff_show_ObstacleText,
        eEffectShowType_eff_show_OrganJumpText,
        eEffectShowType_eff_show_OrganRingText,
    }

    /// <summary>
    /// Hand an equipment item is held in by default: left, right or both.
    /// </summary>
    public enum eEquipDefaultHand {
        eEquipDefaultHand_None = 0,
        eEquipDefaultHand_Left,
        eEquipDefaultHand_Right,
        eEquipDefaultHand_Both,
    }

    /// <summary>
    /// None is -1, which makes Low, Mid and High 0, 1 and 2.
    /// </summary>
    public enum eDisplayQuality {
        eDisplayQuality_None = -1,
        eDisplayQuality_Low,
        eDisplayQuality_Mid,
        eDisplayQuality_High
    }

    /// <summary>
    /// Points where a game guide can start; only the first entry into the game is listed.
    /// </summary>
    public enum eGameGuideEntrance {
        eGameGuideEntrance_None = 0,
        eGameGuideEntrance_FirstEnterGame,
    }

    /// <summary>
    /// Whether a trigger shows or hides its object.
    /// </summary>
    public enum eTriggerObjectType {
        eTriggerObjectType_None = 0,
        eTriggerObjectType_Show,
        eTriggerObjectType_Hide,
    }

    /// <summary>
    /// Side on which a middle building stands.
    /// </summary>
    public enum eMidBuildingType {
        eMidBuildingType_None = 0,
        eMidBuildingType_Left,
        eMidBuildingType_Right,
    }

    /// <summary>
    /// Internal; Left and Right are -1 and +1 around None at 0, so the sign gives the side.
    /// </summary>
    enum eWallState
    {
        eWallState_Left = -1,
        eWallState_None = 0,
        eWallState_Right = 1,
    }

    /// <summary>
    /// Control scheme: sensor or key input.
    /// </summary>
    public enum eOperationType
    {
        eOperationType_None = 0,
        eOperationType_Sensor,
        eOperationType_Key,
    }

    //C#打开的对话框ID(Lua注册对话框时使用同样的ID)
    public enum DialogType
    {
        /// <summary>
        /// Lua registers its dialogs with these same IDs, so each member must keep its current
        /// number on both sides.
        /// </summary>
        eDialogType_None = 0,
        eDialogType_IngameUI,
        eDialogType_ResurrectionChoice,
        eDialogType_NormalWin,
        eDialogType_NormalLose,
        eDialogType_ResultWindow,
    }
}
