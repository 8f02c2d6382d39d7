/*
 * Icon display record that also owns one ShopPackageElement, built from the type, data and count
 * given to its constructor. ShopElement extends it.
 */
using UnityEngine;

namespace ARunGame
{
    public class ShowAbleElement : IconAbleElement
    {
        private ShopPackageElement m_cShopPackageElement;

		public ShowAbleElement(uint tittle,uint icon,int bonder,uint description,eShopElementType eType, uint data,uint count)
            :base(tittle,icon,bonder,description)
        {
            m_cShopPackageElement = new ShopPackageElement(eType, data, count);
        }

        public ShopPackageElement PackageElement
        {
            get { return m_cShopPackageElement; }
        }
    }
}
