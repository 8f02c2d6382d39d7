/*
 * Static data table of SingleMapGridData rows keyed by uint. GetIDs returns a new array of every
 * loaded key.
 */
using System.Linq;

using UnityEngine;
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public class MapGridsData : StaticDataBase<uint, SingleMapGridData>
	{
		public MapGridsData(string fileData)
			: base(fileData)
		{
		}

		public uint[] GetIDs()
		{
			return m_dicData.Keys.ToArray();
		}
	}
}
