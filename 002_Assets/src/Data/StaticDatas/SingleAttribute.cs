/*
 * One attribute row: an ID, an eAttributeType and a uint value, pulled in that order. GetKey
 * returns the ID for table lookup.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleAttribute : ISingleStaticData<uint> 
	{
		private uint m_dwID;
		private eAttributeType m_eAttributeType;
		private uint m_dwValue;

		public uint GetKey()
		{
			return m_dwID;
		}

		public eAttributeType AttributeType
		{
			get { return m_eAttributeType; }
		}

		public uint Value
		{
			get { return m_dwValue; }
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwID);
			dr.Pull<eAttributeType>(ref m_eAttributeType);
			dr.Pull(ref m_dwValue);
		}
	}
}
