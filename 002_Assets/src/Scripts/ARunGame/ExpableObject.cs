/*
 * Provides levelled, byte-serializable game objects whose stats are rebuilt from lists of
 * attribute IDs held in static data. AttributeBaseObject keeps seven stat totals and recomputes
 * them by summing the attribute records for a given ID array. ExpableObject adds an ID, experience
 * and level, and writes ID then Exp to bytes and reads them back in that same order.
 * PlayerCharacter appends an equip ID and two badge slots to that layout. After experience is
 * gained it recomputes its level and stats through InitData, but only when the level rose.
 */
using U3DTools.Assets;
using System;
using System.Collections.Generic;

namespace ARunGame
{
	public abstract class AttributeBaseObject
	{
		public AttributeBaseObject()
		{
			InitValue();
		}

		public uint Energy{ get; private set; }
		public uint MaxEnergy{ get; private set; }
		public uint Attack{ get; private set; }
		public uint Critical{ get; private set; }
		public uint ClearGold{ get; private set; }
		public uint ClearScore{ get; private set; }
		public uint Revive{ get; private set; }

		void InitValue()
		{
			Energy = 0;
			MaxEnergy = 0;
			Attack = 0;
			Critical = 0;
			ClearGold = 0;
			ClearScore = 0;
			Revive = 0;
		}

		/// <summary>
		/// Totals are zeroed first, so each call reflects only attData. ID 0 marks an empty slot
		/// and is skipped, and an attribute type not matched below adds nothing. Example: IDs {5,
		/// 0, 5}, where 5 is an Attack record of value 3, leaves Attack at 6 and every other total
		/// at 0.
		/// </summary>
		protected void CalculateValue(uint[] attData)
		{
			InitValue();
			for(int i = 0; i < attData.Length; i ++)
			{
				uint id = attData[i];
				if (id == 0)
					continue;
				SingleAttribute att = StaticDataManager.instance.attributesData.GetValue(id);
				switch(att.AttributeType)
				{
				case eAttributeType.eAttributeType_Energy:
					Energy += att.Value;
					break;
				case eAttributeType.eAttributeType_MaxEnergy:
					MaxEnergy += att.Value;
					break;
				case eAttributeType.eAttributeType_Attack:
					Attack += att.Value;
					break;
				case eAttributeType.eAttributeType_Critical:
					Critical += att.Value;
					break;
				case eAttributeType.eAttributeType_ClearGold:
					ClearGold += att.Value;
					break;
				case eAttributeType.eAttributeType_ClearScore:
					ClearScore += att.Value;
					break;
				case eAttributeType.eAttributeType_Revive:
					Revive += att.Value;
					break;
				}
			}
		}
	}

	public abstract class ExpableObject : AttributeBaseObject, IByteAble, IConvertAble
	{
		/// <summary>
		/// Experience added by each LevelUp call.
		/// </summary>
		protected const uint EXP_PERTIME = 1;
		public ExpableObject()
		{
			Level = 1;
		}

		public uint ID{ get; protected set; }
		public uint Exp{ get; protected set; }
		public byte Level{ get; protected set; }
		
		/// <summary>
		/// Init reads these values back in this same order, so the two methods must change
		/// together.
		/// </summary>
		public virtual byte[] GetBytes()
		{
			List<byte> list = new List<byte>();
			list.AddRange(CustomConvert.GetBytes(ID));
			list.AddRange(CustomConvert.GetBytes(Exp));
			return list.ToArray();
		}
		
		public virtual void Init(List<byte> list)
		{
			ID = CustomConvert.GetUInt32(list);
			Exp = CustomConvert.GetUInt32(list);
		}
		
		/// <summary>
		/// Returns the number of levels gained as CalculateLevel reports it, not the new level.
		/// </summary>
		public byte LevelUp()
		{
			return GainedExp(EXP_PERTIME);
		}
		
		protected virtual byte GainedExp(uint exp)
		{
			Exp += exp;
			return CalculateLevel();
		}
		
		protected abstract byte CalculateLevel();
	}

	public class PlayerCharacter : ExpableObject
	{
		public const int MAX_PLAYER_BADGE_COUNT = 2;
		private uint m_dwEquip;
		private byte m_byBadgeCount;
		private uint[] m_arrBadges;

		public PlayerCharacter()
		{
			m_arrBadges = new uint[MAX_PLAYER_BADGE_COUNT];
		}

		public PlayerCharacter(uint cID) : this(cID, 0)
		{

		}

		public PlayerCharacter(uint cID, uint cExp) : this()
		{
			ID = cID;
			Exp = cExp;
			InitData();
		}

		public uint GetEquip()
		{
			return m_dwEquip;
		}

		public byte GetBadgeCount()
		{
			return m_byBadgeCount;
		}

		public uint GetBadgeID(int index)
		{
			return m_arrBadges[index];
		}

		/// <summary>
		/// Level is not updated here, so the result is how far the table level for (ID, Exp) is
		/// above the stored Level. Example: stored 2, table 4 gives 2. A lower table level gives 0.
		/// </summary>
		protected override byte CalculateLevel()
		{
			byte newLevel = StaticDataManager.instance.levelExpData.GetLevel(ID, Exp);
			int diff = newLevel - Level;
			if (diff < 0)
				return 0;
			else
				return (byte)diff;
		}

		/// <summary>
		/// Layout is ID, Exp, equip, badge 0, badge 1; Init below must read it in the same order.
		/// </summary>
		public override byte[] GetBytes()
		{
			List<byte> list = new List<byte>();
			list.AddRange(base.GetBytes());
			list.AddRange(CustomConvert.GetBytes(m_dwEquip));
			for(int i = 0; i < MAX_PLAYER_BADGE_COUNT; i ++)
				list.AddRange(CustomConvert.GetBytes(m_arrBadges[i]));
			return list.ToArray();
		}
		
		/// <summary>
		/// Only the stored values are restored here; Level, badge count and stat totals change only
		/// when InitData runs.
		/// </summary>
		public override void Init(List<byte> list)
		{
			base.Init(list);
			m_dwEquip = CustomConvert.GetUInt32(list);
			for(int i = 0; i < MAX_PLAYER_BADGE_COUNT; i ++)
				m_arrBadges[i] = CustomConvert.GetUInt32(list);
		}

		/// <summary>
		/// InitData runs only on a level rise; it moves Level to the table value, which becomes the
		/// baseline for the next CalculateLevel.
		/// </summary>
		protected override byte GainedExp(uint exp)
		{
			byte level = base.GainedExp(exp);
			if (level > 0)
				InitData();
			return level;
		}
		
		public void CharacterWearEquip(uint eID)
		{
			m_dwEquip = eID;
		}

		public void CharacterWearBagde(uint eID, byte slot)
		{
			// slot indexes the badge array, so it must be below MAX_PLAYER_BADGE_COUNT.
			m_arrBadges[slot] = eID;
		}

		/// <summary>
		/// The attribute row is data.Attribute + Level - 1, so data.Attribute is the level-1 row.
		/// Example: Attribute 100 at Level 3 reads row 102.
		/// </summary>
		public void InitData()
		{
			Level = StaticDataManager.instance.levelExpData.GetLevel(ID, Exp);
			SingleCharacterData data = StaticDataManager.instance.charactersData.GetValue(ID);
			m_byBadgeCount = data.BadgeCount;
			SingleCharacterAttributeData att = StaticDataManager.instance.characterAttributesData.GetValue(data.Attribute + Level - 1);
			CalculateValue(att.GetAttributes());
		}
	}
}
