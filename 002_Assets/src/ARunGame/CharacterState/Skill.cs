/*
 * While a skill is equipped, adds each frame's time and, whenever it reaches the duration, grants
 * the player the skill's item state.
 */
namespace ARunGame
{
    public class Skill
    {
        eItemType m_eItemType;
        float m_fDruation;

        float m_fTimer;

        public Skill(SingleBranchData data)
        {
            m_fTimer = 0.0f;
        }

        /// <summary>
        /// onUpdate when equip the skill
        /// </summary>
        public void OnUpdate(PlayerControl player)
        {
            m_fTimer += UnityEngine.Time.deltaTime;
            if (m_fTimer >= m_fDruation)
            {
                // Subtracting instead of zeroing carries the overshoot into the next period.
                m_fTimer -= m_fDruation;
                player.CharacterState.GainState(m_eItemType);
            }
        }
    }
}
