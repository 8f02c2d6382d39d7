/*
 * Drop entry for the shop. The base class holds the display data, a DropPackageElement holds the
 * item type, its data and a min-max count, and four values s1 to s4 are stored in order for
 * GetPossibility.
 */
namespace ARunGame
{
    public class DropDataElement : IconAbleElement
    {
        private DropPackageElement m_cDropPackageElement;

		private uint[] m_arrPossibility;

        public DropDataElement(uint tittle,uint icon, int bonder, uint description, eShopElementType eType, uint data, uint min, uint max, uint s1, uint s2, uint s3, uint s4)
			:base(tittle, icon, bonder, description)
        {
            m_cDropPackageElement = new DropPackageElement(eType, data, min, max);

			m_arrPossibility = new uint[4];
			m_arrPossibility[0] = s1;
			m_arrPossibility[1] = s2;
			m_arrPossibility[2] = s3;
			m_arrPossibility[3] = s4;
        }

        public DropPackageElement PackageElement
        {
            get { return m_cDropPackageElement; }
        }

		/// <summary>
		/// Index must be 0 to 3, since the array always has length 4.
		/// </summary>
		public uint GetPossibility(int index)
		{
			return m_arrPossibility[index];
		}
    }
}
