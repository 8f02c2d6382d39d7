/*
 * Stores a portal's entrance and destination points and maps positions from one to the other.
 */
using U3DTools;
using U3DTools.Assets;
using U3DTools.Utility;
using UnityEngine;

namespace ARunGame
{
	public class SinglePortal
	{
		Vector3 m_v3Entrance;
		Vector3 m_v3Destination;

		public SinglePortal()
		{

		}

		public Vector3 GetEntrance()
		{ return m_v3Entrance; }

		public Vector3 GetDestination()
		{ return m_v3Destination; }

		public void SetEntrance(Vector3 point)
		{ m_v3Entrance = point; }

		public void SetDestination(Vector3 point)
		{ m_v3Destination = point; }

		public Vector3 TransCameraPosition(Vector3 pos)
		{
			// The matrix is translation-only, so the result is pos - entrance + destination; e.g.
			// entrance (0,0,100), destination (500,0,0) and pos (0,2,95) give (500,2,-5).
			Matrix4x4 matEntrance = Matrix4x4.TRS(m_v3Entrance, Quaternion.identity, Vector3.one);
			Vector3 v = matEntrance.inverse.MultiplyPoint3x4(pos);
			return m_v3Destination + v;
		}
	}
}
