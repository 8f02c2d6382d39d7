/*
 * Two small records read from a branch row: an exit (exit ID and probability) and a grid set (set
 * ID and probability). Each Init pulls its two fields in that order, and SingleBranchData calls
 * each Init ten times in sequence.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class BranchExit
	{
		public uint m_dwExitID;
		public ushort m_wProbability;

		public uint ExitID
		{
			get { return m_dwExitID; }
		}

		public ushort Probability
		{
			get { return m_wProbability; }
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwExitID);
			dr.Pull(ref m_wProbability);
		}
    }

	public class BranchGridSet
	{
		public uint m_dwSetID;
		public ushort m_wProbability;

		public uint SetID
		{
			get { return m_dwSetID; }
		}

		public ushort Probability
		{
			get { return m_wProbability; }
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwSetID);
			dr.Pull(ref m_wProbability);
		}
    }
}
