/*
 * Immutable content of one shop package slot: an element type, its data value and a count, all
 * fixed in the constructor.
 */
using UnityEngine;

namespace ARunGame
{
    public class ShopPackageElement
    {
        private eShopElementType m_eShopElementType;
        private uint m_dwShopData;
		private uint m_dwCount;

		public ShopPackageElement(eShopElementType eType, uint data, uint count)
        {
            m_eShopElementType = eType;
            m_dwShopData = data;
            m_dwCount = count;
        }

        public eShopElementType ShopElementType
        {
            get { return m_eShopElementType; }
        }

        public uint ShopData
        {
            get { return m_dwShopData; }
        }

		/// <summary>
		/// A single fixed amount, unlike the min-max range in DropPackageElement.
		/// </summary>
		public uint Count
        {
			get { return m_dwCount; }
        }
    }
}
