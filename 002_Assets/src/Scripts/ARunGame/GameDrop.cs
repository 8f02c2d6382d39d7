/*
 * Collects drop elements in the order they are added. It exposes how many there are and returns
 * one by index, which must lie from 0 to one less than the count.
 */
using UnityEngine;

using System.Collections.Generic;

namespace ARunGame
{
    public class GameDrop
    {
        private List<ShowAbleElement> m_lstDrops;

        public GameDrop()
        {
            m_lstDrops = new List<ShowAbleElement>();
        }

        public void SetDrop(ShowAbleElement element)
        {
            m_lstDrops.Add(element);
        }

        public int GetDropCount(){
            return m_lstDrops.Count;
        }

        public ShowAbleElement GetDrop(int index){
            return m_lstDrops[index];
        }
    }
}
