/*
 * Adds an effect ID and an effect-point index to a monster action; the attack and summon states
 * pass both to PlayActionEffect once the action fires.
 */
namespace ARunGame
{
    public abstract class EffectedMonsterAction : MonsterAction
    {
        private uint m_dwActionEffectID;
        private int m_iActionEffectPos;

        public uint GetActionEffectID() { return m_dwActionEffectID; }
        public void  SetActionEffectID(uint id) { m_dwActionEffectID = id; }
        public int GetActionEffectPos() { return m_iActionEffectPos; }
        public void SetActionEffectPos(int index) { m_iActionEffectPos = index; }
    }
}
