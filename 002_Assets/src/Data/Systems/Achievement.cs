/*
 * Keeps the list of active achievement states. It is seeded either from the first achievements in
 * static data (InitData) or from saved bytes (Init), and serialized as a count followed by each
 * state's own bytes. Each progress event goes to every state that accepts its condition and
 * parameter. Claimed rewards and progress changes trigger a player save. Lookups by ID are linear
 * scans of the list.
 */
using System.Collections.Generic;

using U3DTools.Assets;

namespace ARunGame
{
	/* 成就管理系统
	 * */
	public class Achievement : IByteAble 
	{
		private List<AchievementState> m_lstActiveAchievements;

		public Achievement()
		{
			m_lstActiveAchievements = new List<AchievementState>();
		}

		public void InitData()
		{
			// Each new state loads its task data, then reports a begin event named Ach_ followed
			// by its ID, for example Ach_3 for ID 3.
			List<uint> first = StaticDataManager.instance.achievementsData.GetFirstAchievements();
			for (int i = 0; i < first.Count; ++i)
			{
				AchievementState state = new AchievementState(first[i]);
				state.InitTaskData();
				m_lstActiveAchievements.Add(state);
                U3DTools.Utility.TalkingDataHelper.instance.talkingDataMission.OnBegin(string.Format("Ach_{0}",state.ID));
			}
        }

		public uint[] GetAchievementIDs()
		{
			uint[] arr = new uint[m_lstActiveAchievements.Count];
			for (int i = 0; i < m_lstActiveAchievements.Count; ++i)
				arr[i] = m_lstActiveAchievements[i].ID;
			return arr;
		}

		/// <summary>
		/// Returns the first list position holding the ID, or -1 when none matches.
		/// </summary>
		int GetAchievementIndex(uint id)
		{
			for (int i = 0; i < m_lstActiveAchievements.Count; ++i)
			{
				if (m_lstActiveAchievements[i].ID == id)
					return i;
			}
			return -1;
		}

		public AchievementState GetAchievement(uint id)
		{
			int i = GetAchievementIndex(id);
			if (i == -1)
				return null;
			return m_lstActiveAchievements[i];
		}

		/// <summary>
		/// Saves only when the state's GetReward succeeds. An unknown ID returns false without
		/// saving.
		/// </summary>
		public bool GetReward(uint id)
		{
			int i = GetAchievementIndex(id);
			if (i == -1)
				return false;
			if (m_lstActiveAchievements[i].GetReward())
            {
                PlayerManager.instance.SaveFile();
				return true;
            }
            return false;
		}

		public void OnAchievement(eAchievementCondition condition, uint _param, uint progress)
		{   
			// Several states may advance from one event, but the file is saved once at the end,
			// and only if at least one changed.
			bool changed = false;
			for (int i = 0; i < m_lstActiveAchievements.Count; ++i)
			{
                if (m_lstActiveAchievements[i].CanChange(condition, _param))
				{
					changed = true;
					m_lstActiveAchievements[i].ChangeProgress(progress);
				}
            }
			if (changed)
				PlayerManager.instance.SaveFile();
        }
 
		public byte[] GetBytes()
		{
			List<byte> bytes = new List<byte>();
			bytes.AddRange(CustomConvert.GetBytes(m_lstActiveAchievements.Count));
			for (int i = 0; i < m_lstActiveAchievements.Count; ++i)
				bytes.AddRange(m_lstActiveAchievements[i].GetBytes());
			return bytes.ToArray();
		}

		/// <summary>
		/// As in InitData, InitTaskData runs once the ID is known, here after state.Init has read
		/// it from the bytes.
		/// </summary>
		public void Init(List<byte> list)
		{
			int count = CustomConvert.GetInt32(list);
			for (int i = 0; i < count; ++i)
			{
				AchievementState state = new AchievementState();
				state.Init(list);
				state.InitTaskData();
				m_lstActiveAchievements.Add(state);
			}
		}
	}
}
