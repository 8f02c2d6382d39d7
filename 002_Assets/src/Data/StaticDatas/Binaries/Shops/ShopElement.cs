/*
 * Purchasable shop entry that adds a price type and a price to ShowAbleElement. It therefore
 * carries display data, package contents (type, data and count) and cost.
 */
using U3DTools;

namespace ARunGame
{
    public class ShopElement : ShowAbleElement
    {
        private eShopPriceType m_eShopPriceType;
        private uint m_dwPrice;

		/// <summary>
		/// The first seven arguments pass straight to ShowAbleElement.
		/// </summary>
		public ShopElement(uint tittle,uint icon,int bonder,uint description,eShopElementType eType, uint data, uint count, eShopPriceType pType, uint price)
            : base(tittle, icon, bonder, description, eType, data, count)
        {
            m_eShopPriceType = pType;
            m_dwPrice = price;
        }

        public eShopPriceType ShopPriceType
        {
            get { return m_eShopPriceType; }
        }

        public uint Price
        {
            get { return m_dwPrice; }
        }
    }
}
