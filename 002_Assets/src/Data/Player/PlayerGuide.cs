/*
 * Tracks one opened flag per eGameGuideEntrance value and serializes them as a count followed by
 * int key and bool pairs. InitData (fresh, all false) or Init (from saved bytes) fills the
 * dictionary. Both use Add, so calling both on one instance throws on the first repeated key.
 * SetGuideState saves the player file at once.
 */
using System.Collections.Generic;
using U3DTools.Assets;

namespace ARunGame
{
	public class PlayerGuide : IByteAble 
	{
		private Dictionary<eGameGuideEntrance,bool> m_dicGuideState = new Dictionary<eGameGuideEntrance, bool>();

		public void InitData()
		{
			foreach (eGameGuideEntrance state in System.Enum.GetValues(typeof(eGameGuideEntrance)))
				m_dicGuideState.Add(state,false);
		}

		public bool CheckGuideState(eGameGuideEntrance gType)
		{
			bool hasOpen;
			// An entrance with no entry, such as an enum value absent from a loaded save, reads as
			// not opened.
			return m_dicGuideState.TryGetValue(gType, out hasOpen) && hasOpen;
		}

		public void SetGuideState(eGameGuideEntrance gType)
		{
			m_dicGuideState[gType] = true;
			PlayerManager.instance.SaveFile();
		}

		public byte[] GetBytes()
		{
			List<byte> list = new List<byte>();
			list.AddRange(CustomConvert.GetBytes(m_dicGuideState.Count));
			foreach(KeyValuePair<eGameGuideEntrance,bool> kvp in m_dicGuideState)
			{
				list.AddRange(CustomConvert.GetBytes((int)kvp.Key));
				list.AddRange(CustomConvert.GetBytes(kvp.Value));
			}
			return list.ToArray();
		}

		/// <summary>
		/// Must read each field in exactly the order GetBytes writes it: the count, then an int key
		/// and a bool per entry.
		/// </summary>
		public void Init(List<byte> list)
		{
			int count = CustomConvert.GetInt32(list);
			for(int i = 0; i < count;i++)
			{
				int guideType = CustomConvert.GetInt32(list);
				bool hasOpen = CustomConvert.GetBoolean(list);
				m_dicGuideState.Add((eGameGuideEntrance)guideType,hasOpen);
			}
		}
	}
}
