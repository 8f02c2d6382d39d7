using U3DTools.Utility;
using System.Collections.Generic;

namespace ARunGame
{
	public class RandomBottomSet
	{
		//random bottom type = (RandomBottomType),random height
		//the value of height is one,two,three
		public void AddBottom(int type, int y)
		{
			// Count, lstType and lstY grow together, so index i pairs a type with its y.
			++Count;
			lstType.Add(type);
			lstY.Add(y);
		}

		//bottomtype
		public List<int> lstType = new List<int>();

		//bottomType's pos.y
		public List<int> lstY = new List<int>();

		public int Count = 0;
	}
}
