/*
 * One middle-building row: resource ID, style, length, and a left or right type that
 * MidBuildingData uses to split the entries. Init reads the five columns in declaration order.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleMidBuildingData : ISingleStaticData<uint>
    {
		private uint m_dwID;
		private uint m_dwResourceID;
		private int m_iStyle;
        private ushort m_wLength;
        private eMidBuildingType m_eMidBuildingType;

		public uint GetKey()
		{
			return m_dwID;
		}

		public uint ResourceID
		{
			get { return m_dwResourceID; }
		}

		public int Style
		{
			get { return m_iStyle; }
		}

        public ushort Length
        {
            get { return m_wLength; }
        }

		public eMidBuildingType MidBuildingType
		{
			get { return m_eMidBuildingType; }
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwID);
			dr.Pull(ref m_dwResourceID);
			dr.Pull(ref m_iStyle);
			dr.Pull(ref m_wLength);
			// The type column comes last, and it is the value GetLeftBuildings and
			// GetRightBuildings filter on.
			dr.Pull<eMidBuildingType>(ref m_eMidBuildingType);
        }
	}
}
