/*
 * Holds summon action data; the summon state passes this set ID to ProgressSummon after the delay.
 */
namespace ARunGame
{
    public class MonsterAction_Summon : EffectedMonsterAction
    {
        private uint m_dwSummonSetID;               // 召唤组ID

        public uint GetSummonSetID() { return m_dwSummonSetID; }
        public void SetSummonSetID(uint id) { m_dwSummonSetID = id; }
    }
}
