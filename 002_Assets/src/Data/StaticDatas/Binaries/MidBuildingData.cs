/*
 * Static table of middle-building rows, with helpers that collect the left-type or the right-type
 * entries through TryMatchValue.
 */
using System;

using UnityEngine;
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public class MidBuildingData : StaticDataBase<uint, SingleMidBuildingData>
    {
		public MidBuildingData (string fileData)
			:base(fileData)
		{
		}

		public uint[] GetLeftBuildings()
		{
			uint[] arr;
			if (m_dicData.TryMatchValue(out arr, d => d.MidBuildingType == eMidBuildingType.eMidBuildingType_Left))
			{
				return arr;
			}
			// When TryMatchValue reports no match, this throws instead of returning an empty or
			// null array, and GetRightBuildings does the same.
			throw new Exception("Cant find any GetLeftBuildings");
		}

		public uint[] GetRightBuildings()
		{
			uint[] arr;
			if (m_dicData.TryMatchValue(out arr, d => d.MidBuildingType == eMidBuildingType.eMidBuildingType_Right))
			{
				return arr;
			}
			throw new Exception("Cant find any GetRightBuildings");
		}
	}
}
