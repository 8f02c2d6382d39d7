/*
 * One map grid row holding ID, length, height and curve ID, pulled from the DataRow in that order.
 * GetKey returns the ID.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleMapGridData : ISingleStaticData<uint>
	{
		private uint m_dwID;
		private ushort m_wLength;
		private int m_iHeight;
		private uint m_dwCureveID;

		public uint GetKey()
		{
			return m_dwID;
		}

		public ushort Length
		{
			get { return m_wLength; }
		}

		public int Height
		{
			get { return m_iHeight; }
		}

		public uint CureveID
		{
			get { return m_dwCureveID; }
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwID);
			dr.Pull(ref m_wLength);
			dr.Pull(ref m_iHeight);
			dr.Pull(ref m_dwCureveID);
        }
    }
}
