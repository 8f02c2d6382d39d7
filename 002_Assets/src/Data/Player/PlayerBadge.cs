/*
 * Builds a badge from the static badge row for its ID: the row's attributes go through
 * CalculateValue, and its skill IDs are kept for GetSkill.
 */
using U3DTools.Assets;
using U3DTools.StaticData;

namespace ARunGame
{
	public class PlayerBadge : AttributeBaseObject
	{
		private uint[] m_arrSkills;

		public PlayerBadge()
			:base()
		{
			//nothing to do here
		}

		public PlayerBadge(uint id)
			:this()
		{
			ID = id;
			InitData();
		}

		public uint ID
		{
			get;
			protected set;
		}

		public uint GetSkill(int index)
		{
			return m_arrSkills[index];
		}

		/// <summary>
		/// GetSkill needs this to have run, because m_arrSkills stays null after the parameterless
		/// constructor.
		/// </summary>
		public void InitData()
		{
			SingleBadgeData data = StaticDataManager.instance.badgesData.GetValue(ID);
			CalculateValue(data.GetAttributes());
			m_arrSkills = data.GetSkills();
		}
	}
}
