/*
 * One branch row read from a DataRow: style, skybox resource, mid-building style, two curve
 * values, a loop flag, and fixed-size exit and grid-set tables. Init pulls the fields in a fixed
 * order that is the row's column layout.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleBranchData : ISingleStaticData<uint>
	{
		private const byte MAX_EXIT_COUNT = 10;
		private const byte MAX_SET_COUNT = 10;

		private uint m_dwID;
		private ushort m_wStyleID;
		private uint m_dwSkyboxResourceID;
		private int m_iMidBuildingStyle;
		private int m_iCurveX;
		private int m_iCurveY;
		private bool m_bIsLoop;
        private byte m_byExitCount;
		private BranchExit[] m_arrExits;
		private byte m_byGridSetCount;
		private BranchGridSet[] m_arrGridSets;

		public ushort StyleID
		{
			get { return m_wStyleID; }
		}

		public uint SkyboxResourceID
		{
			get { return m_dwSkyboxResourceID; }
		}

		public int MidBuildingStyle
		{
			get { return m_iMidBuildingStyle; }
		}

        public int CurveX
        {
            get { return m_iCurveX; }
        }

        public int CurveY
        {
            get { return m_iCurveY; }
        }

        public bool IsLoop
        {
            get { return m_bIsLoop; }
        }

		public byte ExitCount
		{
			get { return m_byExitCount; }
		}

		public BranchExit[] Exits
		{
			get { return m_arrExits; }
		}

		public byte GridSetCount
		{
			get { return m_byGridSetCount; }
		}

		public BranchGridSet[] GridSets
		{
			get { return m_arrGridSets; }
		}

		public uint GetKey()
		{
			return m_dwID ;
		}

		public void Init(DataRow dr)
		{
			dr.Pull(ref m_dwID);
			dr.Pull(ref m_wStyleID);
			dr.Pull(ref m_dwSkyboxResourceID);
			dr.Pull(ref m_iMidBuildingStyle);
			dr.Pull(ref m_iCurveX);
			dr.Pull(ref m_iCurveY);
			dr.Pull(ref m_bIsLoop);
			dr.Pull(ref m_byExitCount);
			// Reads all ten exit slots whatever m_byExitCount holds. ExitCount is only stored for
			// callers, and slots past it are still read and kept.
			m_arrExits = new BranchExit[MAX_EXIT_COUNT];
			for (var i = 0; i < MAX_EXIT_COUNT; i++)
			{
				m_arrExits[i] = new BranchExit();
				m_arrExits[i].Init(dr);
			}
			// The grid-set count comes after all ten exit slots, so changing MAX_EXIT_COUNT shifts
			// every later column.
			dr.Pull(ref m_byGridSetCount);
			m_arrGridSets = new BranchGridSet[MAX_EXIT_COUNT];
			// Likewise reads all ten grid-set slots regardless of m_byGridSetCount.
			for (var i = 0; i < MAX_SET_COUNT; i++)
			{
				m_arrGridSets[i] = new BranchGridSet();
				m_arrGridSets[i].Init(dr);
			}
		}
    }
}
