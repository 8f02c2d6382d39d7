/*
 * Tracks the player's timed item states (magnet, rush shield, double gold) in a list that holds at
 * most one SustainingItem per type. GainState adds or replaces an item, OnUpdate advances each
 * item and drops finished ones, and ClearState or RemoveRushShield end items early, calling
 * Destroy on each before it is removed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ARunGame
{
    public class PlayerCharacterState : IUpdateAble
    {
        private List<SustainingItem> m_lstSustainingItems = null;
        private PlayerControl m_cPlayerControl;
        public PlayerCharacterState(PlayerControl player)
        {
            m_lstSustainingItems = new List<SustainingItem>();
            m_cPlayerControl = player;
        }
        /// <summary>
        /// Returns the index of the first item of that type, or -1 if there is none.
        /// </summary>
        private int CheckExitsState(eItemType type)
        {
            for (int i = 0; i < m_lstSustainingItems.Count; i++)
            {
                if (m_lstSustainingItems[i].ItemType == type)
                    return i;
            }
            return -1;
        }
        public bool HasMagnet()
        {
            return CheckExitsState(eItemType.Magnet) != -1;
        }
        public bool HasRushShield()
        {
            return CheckExitsState(eItemType.RushShield) != -1;
        }
        public bool HasDoubleGold()
        {
            return CheckExitsState(eItemType.DoubleGold) != -1;
        }
        /// <summary>
        /// Callers must check HasRushShield first: with no shield, id is -1 and the list indexer
        /// throws.
        /// </summary>
        public void RemoveRushShield()
        {
            int id = CheckExitsState(eItemType.RushShield);
            m_lstSustainingItems[id].Destroy();
            m_lstSustainingItems.RemoveAt(id);
        }
        public void GainState(eItemType type)
        {
            Debug.AssertFormat(type == eItemType.Magnet || type == eItemType.RushShield || type == eItemType.DoubleGold, "GainItem type == {0}", type);
            int exitId = CheckExitsState(type);
            SustainingItem item = new SustainingItem(m_cPlayerControl);
            item.Init(type);
            // An existing item of the same type is replaced in place by a freshly initialised one,
            // so items do not stack.
            if (exitId == -1)
                m_lstSustainingItems.Add(item);
            else
                m_lstSustainingItems[exitId] = item;
        }
        public bool OnUpdate()
        {
            // The loop runs backwards so RemoveAt cannot shift an unvisited item into the current
            // index; an item whose OnUpdate returns true is finished.
            for (int i = m_lstSustainingItems.Count-1; i>=0; i--)
            {
                if( m_lstSustainingItems[i].OnUpdate() )
                {
                    m_lstSustainingItems[i].Destroy();
                    m_lstSustainingItems.RemoveAt(i);
                }
            }
            return true;
        }
        public bool ClearState()
        {
            for (int i = 0; i < m_lstSustainingItems.Count; i++)
            {
                m_lstSustainingItems[i].Destroy();
            }
            m_lstSustainingItems.Clear();
            return true;
        }
    }
}
