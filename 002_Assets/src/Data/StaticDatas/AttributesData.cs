/*
 * Static data table of SingleAttribute rows keyed by uint ID, built from file data.
 */
using UnityEngine;
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public class AttributesData : StaticDataBase<uint, SingleAttribute>
    {
		public AttributesData (string fileData)
			:base(fileData)
		{
        }
	}
}
