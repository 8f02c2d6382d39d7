/*
 * Ordered list of ShopPackageElement entries, filled by AddElement and read back by position.
 * GetElement throws for an index outside 0 to GetElementCount() minus 1.
 */
using System.Collections.Generic;

namespace ARunGame
{
	public class ShopPackage
	{
		private List<ShopPackageElement> m_lstElements = new List<ShopPackageElement>();

		public void AddElement(ShopPackageElement element)
		{
			m_lstElements.Add(element);
		}

		public int GetElementCount()
		{
			return m_lstElements.Count;
		}

		public ShopPackageElement GetElement(int index)
		{
			return m_lstElements[index];
		}
	}
}
