/*
 * Applies damage to a boss cell: a surviving hit plays a hit effect, and a lethal hit switches its
 * monster control to the death state.
 */
using UnityEngine;

namespace ARunGame
{
    public class GridBoss : GridTargetAble
    {
        public GridBoss(SingleSceneMap map) : base(map)
        {
        }

        public override bool UnderAttack(uint attack)
        {
            if (m_dwNowHP == 0)
                return false;

            if (m_dwNowHP > attack) {
                m_dwNowHP -= attack;
                PlayEffect(m_dwUnderAttackEffect, m_TransAttackTarget != null ? m_TransAttackTarget : m_transSelf);
            } else {
                m_dwNowHP = 0;
                m_cMonsterControl.ChangeState(MonsterControl.eMonsterControlState.eMonsterControlState_Death);
            }

            // True only for the hit that kills; a boss already at zero HP returns false early.
            return m_dwNowHP == 0;
        }
    }
}
