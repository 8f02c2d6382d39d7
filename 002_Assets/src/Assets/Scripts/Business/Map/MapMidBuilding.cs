/*
 * Wraps a pooled building object with its length along the run. Init records the start position
 * and shows the mesh helpers. Destroy hides them and returns the object to the pool, doing nothing
 * if the object is gone.
 */
using UnityEngine;

namespace ARunGame
{
	public class MapMidBuilding
	{
		uint m_dwStartZ;
		ushort m_wLength;
		GameObject m_objBuilding;
		IMeshBakerHelper[] m_cBakerHelpers;

		public MapMidBuilding(GameObject obj, ushort len)
		{
			m_wLength = len;
			m_objBuilding = obj;
			m_cBakerHelpers = obj.GetComponentsInChildren<IMeshBakerHelper>();
		}

        //start
		public void Init(uint z)
		{
			m_dwStartZ = z;
			for (int i = 0; i < m_cBakerHelpers.Length; i++)
				m_cBakerHelpers[i].OnShowUp();
		}

		public ushort GetLength()
		{
			return m_wLength;
		}

		public uint GetEnd()
		{
			// End is start plus length, e.g. 100 + 30 = 130.
			return m_dwStartZ + m_wLength;
		}

		public void Destroy()
		{
			if (m_objBuilding == null)
				return;
			for (int i = 0; i < m_cBakerHelpers.Length; i++)
				m_cBakerHelpers[i].OnHide();
            ObjectPoolManager.instance.DestroyObject(m_objBuilding);
		}
	}
}
