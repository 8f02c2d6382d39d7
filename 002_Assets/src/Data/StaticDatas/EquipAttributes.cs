/*
 * Static data table of SingleEquipAttribute rows keyed by uint, built from fileData.
 */
using UnityEngine;
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public class EquipAttributes : StaticDataBase<uint, SingleEquipAttribute>
    {
		public EquipAttributes (string fileData)
			:base(fileData)
		{
        }
	}
}
