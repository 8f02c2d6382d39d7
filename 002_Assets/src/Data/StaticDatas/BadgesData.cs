/*
 * Static data table of SingleBadgeData rows keyed by uint, built from fileData.
 */
using UnityEngine;
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public class BadgesData : StaticDataBase<uint, SingleBadgeData>
    {
		public BadgesData (string fileData)
			:base(fileData)
		{
        }
	}
}
