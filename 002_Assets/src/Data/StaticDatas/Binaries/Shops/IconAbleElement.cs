/*
 * Base display record for shop and drop entries: title, icon, border and description values, fixed
 * at construction and read through getters. ShowAbleElement and DropDataElement derive from it.
 */
using UnityEngine;

namespace ARunGame
{
    public class IconAbleElement
    {
        private uint m_dwTittle;
        private uint m_dwIcon;
        private int m_iBorder;
        private uint m_dwDescription;

        /// <summary>
        /// The bonder argument is what Border returns.
        /// </summary>
        public IconAbleElement(uint tittle, uint icon, int bonder, uint description)
        {
            m_dwTittle = tittle;
            m_dwIcon = icon;
            m_iBorder = bonder;
            m_dwDescription = description;
        }

        public uint Tittle
        {
            get { return m_dwTittle; }
        }

        public uint Icon
        {
            get { return m_dwIcon; }
        }

        public int Border
        {
            get { return m_iBorder; }
        }

        public uint Description
        {
            get { return m_dwDescription; }
        }
    }
}
