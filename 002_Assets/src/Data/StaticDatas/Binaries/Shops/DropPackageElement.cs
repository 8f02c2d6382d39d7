/*
 * Immutable record of one drop: shop element type, its data value and a minimum and a maximum
 * count. All four are set once in the constructor and read through getters.
 */
using UnityEngine;
using U3DTools;

namespace ARunGame
{
    public class DropPackageElement
    {
        private eShopElementType m_eShopElementType;
        private uint m_dwShopData;
        private uint m_dwMinCount;
		private uint m_dwMaxCount;

		/// <summary>
		/// Stores min and max as given, without comparing them.
		/// </summary>
		public DropPackageElement(eShopElementType eType, uint data,uint min,uint max)
        {
            m_eShopElementType = eType;
            m_dwShopData = data;
            m_dwMinCount = min;
			m_dwMaxCount = max;
        }

        public eShopElementType ShopElementType
        {
            get { return m_eShopElementType; }
        }

        public uint ShopData
        {
            get { return m_dwShopData; }
        }

        public uint MinCount
        {
            get { return m_dwMinCount; }
        }

        public uint MaxCount
        {
            get { return m_dwMaxCount; }
        }
    }
}
