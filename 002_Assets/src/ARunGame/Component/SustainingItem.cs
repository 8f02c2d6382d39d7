/*
 * Tracks one timed power-up for the player. Init looks up the item's duration, converts it from
 * milliseconds to seconds and starts the matching effect. OnUpdate counts it down each frame and
 * reports expiry once. Destroy undoes whatever Init started for the stored item type.
 */
using UnityEngine;
using ARunGame;

namespace ARunGame
{
    public class SustainingItem
    {
        public eItemType ItemType { get; private set; }

        /// <summary>
        /// just store the state reference , don't take care up active or not
        /// </summary>
        PlayerControl m_cPlayer;
        /// <summary>
        /// store the time left for the sustaining item
        /// </summary>
        float m_fTimeLeft = 0.0f;

        internal SustainingItem(PlayerControl player)
        {
            m_cPlayer = player;
        }

        /// <summary>
        /// just init the sustaining item when need
        /// </summary>
        /// <param name="itemType">item type</param>
        public void Init(eItemType itemType)
        {
            // Durations are read in milliseconds, so the factor 0.001 turns 8000 into 8 seconds.
            float time = 0;
            switch (itemType)
            {
                case eItemType.Magnet:
                    time = m_cPlayer.GetMagnetDuration() * 0.001f;
                    m_cPlayer.CharacterEffect.StartMagnetEffect();
                    break;
                case eItemType.DoubleGold:
                    m_cPlayer.gameManager.mapManager.SetDoubleGoldState(true);
                    time = m_cPlayer.GetDoubleGoldDuration() * 0.001f;
                    break;
                case eItemType.RushShield:
                    time = System.Convert.ToSingle(U3DTools.Utility.LuaManagerHelper.instance.CallLuaFunc("GetRushShieldTime")) * 0.001f;
                    m_cPlayer.CharacterEffect.StartShieldEffect();
                    m_cPlayer.CharacterEffect.StartRushEffect();
                    break;
                // Other item types return here, starting no effect and leaving ItemType and the
                // remaining time as they were.
                default:
                    return;
            }
            Init(itemType, time);
        }

        /// <summary>
        /// Sets the type and time without starting any effect; the one-argument Init calls this
        /// only after starting the effect.
        /// </summary>
        public void Init(eItemType itemType, float time)
        {
            ItemType = itemType;
            m_fTimeLeft = time;
        }

        /// <summary>
        /// time left update
        /// </summary>
        /// <returns>true when all the time consumed</returns>
        public bool OnUpdate()
        {
            // A negative value means expiry was already reported, so later calls return false. For
            // example, 0.05 left minus a 0.1 frame gives -0.05 and true, once.
            if (m_fTimeLeft < 0.0f)
                return false;

            m_fTimeLeft -= Time.deltaTime;
            if (m_fTimeLeft < 0.0f)
                return true;

            return false;
        }

        /// <summary>
        /// Stops only the effect that belongs to the stored type.
        /// </summary>
        public void Destroy()
        {
            if (ItemType == eItemType.Magnet)
                m_cPlayer.CharacterEffect.StopMagnetEffect();
            else if (ItemType == eItemType.RushShield)
            {
                m_cPlayer.CharacterEffect.StopShieldEffect();
                m_cPlayer.CharacterEffect.StopRushEffect();
            }
            else if (ItemType == eItemType.DoubleGold)
                m_cPlayer.gameManager.mapManager.SetDoubleGoldState(false);
        }
    }
}
