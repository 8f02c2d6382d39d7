/*
 * Holds attack action data. When the attack fires, the unit's attack is scaled by the coefficient
 * (15000 means 1.5x) and passed to FireAttack.
 */
namespace ARunGame
{
    public class MonsterAction_Attack : EffectedMonsterAction
    {
        private uint m_dwAttCoefficient;            // 攻击系数（万分比）
        private MonsterAttackBase m_cMonsterAttack; // 攻击方式

        public uint GetAttCoefficient() { return m_dwAttCoefficient; }
        public void SetAttCoefficient(uint att) { m_dwAttCoefficient = att; }
        public MonsterAttackBase GetMonsterAttack() { return m_cMonsterAttack; }
        public void SetMonsterAttack(MonsterAttackBase att) { m_cMonsterAttack = att; }
    }
}
