/*
 * Static table of grid style rows, each mapping style numbers to resource IDs. It offers a lookup
 * by row type and a flat list of all resources.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public class GridStylesData : StaticDataBase<uint, SingleGridStyleData>
    {
		public GridStylesData (string fileData)
			:base(fileData)
		{
		}

		/// <summary>
		/// Uses the first row, in dictionary enumeration order, whose Type matches, and returns 0
		/// when none does. The indexer throws if that row has no entry for style.
		/// </summary>
		public uint GetResourceIDByType(int type, ushort style)
		{
			foreach (KeyValuePair<uint, SingleGridStyleData> kvp in m_dicData)
			{
				if (kvp.Value.Type == type)
				{
					return kvp.Value.Resources[style];
				}
			}
			return 0U;
		}

		/// <summary>
		/// Duplicate resource IDs across rows are all kept.
		/// </summary>
		public List<uint> GetAllResources()
		{
			List<uint> lst = new List<uint>();
			foreach (KeyValuePair<uint, SingleGridStyleData> kvp in m_dicData)
			{
				foreach (KeyValuePair<ushort, uint> res in kvp.Value.Resources)
				{
					lst.Add(res.Value);
				}
			}
			return lst;
		}
	}
}
