/*
 * One badge row that extends ObjectBase with an icon, eight attribute IDs and four skill IDs.
 * PlayerBadge reads the attribute and skill arrays.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleBadgeData : ObjectBase
	{
		private const int MAX_ATTRIBUTE_COUNT = 8;
		private const int MAX_SKILL_COUNT = 4;

		private uint m_dwIcon;
		private uint[] m_arrAttributes;
		private uint[] m_arrSkills;

		public uint Icon
		{
			get { return m_dwIcon; }
		}

		public uint[] GetAttributes()
		{
			return m_arrAttributes;
		}

		public uint[] GetSkills()
		{
			return m_arrSkills;
		}

		public override void Init(DataRow dr)
		{
			// Base columns are read first, so the icon and the arrays follow whatever
			// ObjectBase.Init consumes.
			base.Init(dr);

			dr.Pull(ref m_dwIcon);

			// Always eight attribute slots and four skill slots, read as fixed columns. The
			// getters return these array references themselves.
			m_arrAttributes = new uint[MAX_ATTRIBUTE_COUNT];
			for (int i = 0; i < MAX_ATTRIBUTE_COUNT; ++i)
				dr.Pull(ref m_arrAttributes[i]);

			m_arrSkills = new uint[MAX_SKILL_COUNT];
			for (int i = 0; i < MAX_SKILL_COUNT; ++i)
				dr.Pull(ref m_arrSkills[i]);
		}
    }
}
