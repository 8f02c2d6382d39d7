/*
 * One grid object row: object type, X, Y and Z values, probability, animation and show parameters,
 * trigger data, HP, injured and death effects, length, attack, an AI parameter and the set ID.
 * Init pulls all 22 fields in declaration order. That order is the column layout, so inserting or
 * moving a Pull shifts every later field.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleGridObjectSet : ISingleStaticData<uint>
	{
		private uint m_dwID;
		private eGridObjectType m_eGridObjectType;
		private int m_iX;
		private int m_iY;
		private int m_iZ;
		private int m_iType;
		private ushort m_wProbability;
		private int m_iGetAnimateParam;
		private int m_iGetShowParam;
		private int m_iShowParam;
		private int m_iAnimateParam;
		private uint m_dwTriggerGroup;
		private eTriggerObjectType m_eTriggerObjectType;
		private byte m_byGroup;
		private byte m_byTriggerCount;
		private uint m_dwHP;
		private uint m_dwInjuredEffect;
		private uint m_dwDeathEffect;
		private uint m_dwLength;
		private uint m_dwAttack;
		private int m_iGetAIParam;
		private uint m_dwSetID;

		public eGridObjectType GridObjectType
		{
			get { return m_eGridObjectType; }
		}

		public int X
		{
			get { return m_iX; }
		}

		public int Y
		{
			get { return m_iY; }
		}

		public int Z
		{
			get { return m_iZ; }
		}

		public int Type
		{
			get { return m_iType; }
		}

		public ushort Probability
		{
			get { return m_wProbability; }
		}

		/// <summary>
		/// This is a property despite its Get prefix. It returns the separately pulled
		/// m_iGetAnimateParam, not AnimateParam, and GetShowParam and GetAIParam follow the same
		/// pattern.
		/// </summary>
		public int GetAnimateParam
		{
			get { return m_iGetAnimateParam; }
		}

		public int GetShowParam
		{
			get { return m_iGetShowParam; }
		}

		public int ShowParam
		{
			get { return m_iShowParam; }
		}

		public int AnimateParam
		{
			get { return m_iAnimateParam; }
		}

		public uint TriggerGroup
		{
			get { return m_dwTriggerGroup; }
		}

		public eTriggerObjectType TriggerObjectType
		{
			get { return m_eTriggerObjectType; }
		}

		public byte Group
		{
            get { return m_byGroup; }
        }

		public byte TriggerCount
		{
			get { return m_byTriggerCount; }
		}

		public uint HP
		{
			get { return m_dwHP; }
		}

		public uint InjuredEffect
		{
			get { return m_dwInjuredEffect; }
		}

		public uint DeathEffect
		{
			get { return m_dwDeathEffect; }
		}

		public uint Length
		{
			get { return m_dwLength; }
		}

		public uint Attack
		{
			get { return m_dwAttack; }
		}

		public int GetAIParam
		{
			get { return m_iGetAIParam; }
		}

		/// <summary>
		/// The last column. GetKey returns m_dwID, not this value.
		/// </summary>
		public uint SetID
		{
			get { return m_dwSetID; }
		}

		public uint GetKey()
		{
			return m_dwID;
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwID);
			// Enum fields go through the generic Pull overload with the enum type named
			// explicitly, as at the trigger type below.
			dr.Pull<eGridObjectType>(ref m_eGridObjectType);
			dr.Pull(ref m_iX);
			dr.Pull(ref m_iY);
			dr.Pull(ref m_iZ);
			dr.Pull(ref m_iType);
			dr.Pull(ref m_wProbability);
			dr.Pull(ref m_iGetAnimateParam);
			dr.Pull(ref m_iGetShowParam);
			dr.Pull(ref m_iShowParam);
			dr.Pull(ref m_iAnimateParam);
			dr.Pull(ref m_dwTriggerGroup);
			dr.Pull<eTriggerObjectType>(ref  m_eTriggerObjectType);
			dr.Pull(ref m_byGroup);
			dr.Pull(ref m_byTriggerCount);
			dr.Pull(ref m_dwHP);
			dr.Pull(ref m_dwInjuredEffect);
			dr.Pull(ref m_dwDeathEffect);
			dr.Pull(ref m_dwLength);
			dr.Pull(ref m_dwAttack);
			dr.Pull(ref m_iGetAIParam);
			dr.Pull(ref m_dwSetID);
		}
	}
}
