/*
 * Base row type for tables that hold an ID followed by eight attribute values. Init reads them in
 * that order, and GetAttributes returns the array.
 */
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public abstract class SingleAttributeAbleBase : ISingleStaticData<uint>
	{
		public const int MAX_ATTRIBUTE_COUNT = 8;

		protected uint m_dwID;
		protected uint[] m_arrAttributes;

		public uint GetKey()
		{
			return m_dwID;
		}

		public uint[] GetAttributes()
		{
			return m_arrAttributes;
		}

		/// <summary>
		/// Init is not virtual, so a derived row cannot add columns by overriding it.
		/// </summary>
		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwID);

			m_arrAttributes = new uint[MAX_ATTRIBUTE_COUNT];
			for (int i = 0; i < MAX_ATTRIBUTE_COUNT; ++i)
				dr.Pull(ref m_arrAttributes[i]);
		}
    }
}
