/*
 * Holds one owned equipment piece. Its ID and experience give its level, and that level picks the
 * attribute row whose values go through the base class. InitData must run after ID and Exp are
 * set.
 */
using System;
using U3DTools.Assets;
using U3DTools.UISystem;

namespace ARunGame
{
    public class PlayerEquip : ExpableObject
    {
        private uint m_dwAttackModel;   // 攻击模型
        public uint AttackModel { get { return m_dwAttackModel; } }

        public PlayerEquip()
        {
            
        }

        public PlayerEquip(uint cID)
            : this(cID, 0)
        {
        }

        public PlayerEquip(uint cID, uint cExp)
            : this()
        {
            this.ID = cID;
            this.Exp = cExp;
            this.InitData();
        }

        /// <summary>
        /// Returns the number of levels gained, not the level itself. For example, Level 3 with
        /// experience that maps to level 5 gives 2, and a lower looked-up level gives 0.
        /// </summary>
        protected override byte CalculateLevel()
        {
            byte level = StaticDataManager.instance.equipLevelExpData.GetLevel(this.ID, this.Exp);
            return 
                (level - this.Level) < 0 ?
                (byte)0 :
                (byte)(level - this.Level);
        }

        protected override byte GainedExp(uint exp)
        {
            byte l = base.GainedExp(exp);
            if (l > 0)
                InitData();
            return l;
        }

        public void InitData()
        {
            this.Level = StaticDataManager.instance.equipLevelExpData.GetLevel(ID, Exp);
            SingleEquipData d = StaticDataManager.instance.equipData.GetValue(this.ID);
            this.m_dwAttackModel = d.BulletModel;
            // Each equip's attribute rows are consecutive, starting from row Attribute at level 1;
            // Attribute 500 at level 3 reads row 502.
            SingleEquipAttribute a = StaticDataManager.instance.equipAttributes.GetValue(d.Attribute + this.Level - 1);
            base.CalculateValue(a.GetAttributes());
        }
    }
}
