/*
 * One grid style row that maps style numbers to resource IDs, read as a count followed by that
 * many pairs.
 */
using System.Collections.Generic;

using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleGridStyleData : ISingleStaticData<uint>
	{
		private const byte MAX_RESOURCE_COUNT = 15;

		private uint m_dwID;
		private int m_iType;
		private byte m_byCount;
		private Dictionary<ushort, uint> m_dicResources;

		public uint GetKey()
		{
			return m_dwID;
		}

		public uint ID
		{
			get { return m_dwID; }
		}

		public int Type
		{
			get { return m_iType; }
		}

		public byte Count
		{
			get { return m_byCount; }
		}

		public Dictionary<ushort, uint> Resources
		{
			get { return m_dicResources; }
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwID);
			dr.Pull(ref m_iType);
			dr.Pull(ref m_byCount);
			m_dicResources = new Dictionary<ushort, uint>();
			// Reads exactly m_byCount pairs of a ushort style and a uint resource, so the row
			// length varies with the count. Dictionary.Add throws if a style number repeats within
			// one row.
			for (var i = 0; i < m_byCount ; i++)
			{
				ushort s = 0;
				uint id = 0;
				dr.Pull(ref s);
				dr.Pull(ref id);
				m_dicResources.Add(s, id);
			}
		}
    }
}
