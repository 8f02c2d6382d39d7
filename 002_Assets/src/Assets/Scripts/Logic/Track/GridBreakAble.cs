/*
 * Breakable cell that takes damage like a boss. It also holds a group number and a trigger count,
 * and from these it works out how many HP thresholds have been crossed.
 */
using UnityEngine;

namespace ARunGame
{
    public class GridBreakAble : GridTargetAble
    {
        uint m_byGroup;
        byte m_byTriggerCount;
        
        public GridBreakAble(SingleSceneMap map) : base(map)
        {
        }

        public uint GetGroup()
        { return m_byGroup; }
        public void SetGroup(byte group)
        { m_byGroup = group; }
        public byte GetTriggerCount()
        { return m_byTriggerCount; }
        public void SetTriggerCount(byte count)
        { m_byTriggerCount = count; }
        /// <summary>
        /// Splits max HP into equal steps and counts the step boundaries at or above current HP;
        /// e.g. max 100, count 4, HP 50: boundaries 75 and 50 pass, giving 2.
        /// </summary>
        public byte GetNeedTriggerCount()
        {
            if (m_byTriggerCount == 0) return 0;

            float a = (float)m_dwMaxHP / m_byTriggerCount;
            byte count = 0;
            float now = m_dwMaxHP - a;

            while(now >= m_dwNowHP)
            {
                ++count;
                now -= a;
            }

            return count;
        }

        public override bool UnderAttack(uint attack)
        {
            if (m_dwNowHP == 0)
                return false;

            // Strict comparison, so an attack equal to the remaining HP takes the lethal branch.
            if (m_dwNowHP > attack) {
                m_dwNowHP -= attack;
                PlayEffect(m_dwUnderAttackEffect, m_TransAttackTarget != null ? m_TransAttackTarget : m_transSelf);
            } else {
                m_dwNowHP = 0;
                m_cMonsterControl.ChangeState(MonsterControl.eMonsterControlState.eMonsterControlState_Death);
            }

            // True only for the hit that brings HP to zero.
            return m_dwNowHP == 0;
        }
    }
}
