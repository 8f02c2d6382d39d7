/*
 * Static data table of SingleBranchData rows keyed by uint, built from fileData.
 */
using UnityEngine;
using U3DTools;
using U3DTools.StaticData;

namespace ARunGame
{
	public class BranchsData : StaticDataBase<uint, SingleBranchData>
    {
		public BranchsData (string fileData)
			:base(fileData)
		{
		}
	}
}
