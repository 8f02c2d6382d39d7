/*
 * Maps a progress value onto two chains of Bezier lines, one for forward and one for backward
 * motion, and returns a world position. Each chain's lines are treated as one path whose length is
 * the sum of their m_fTotalDistance values. The component also holds a glow effect object.
 */
using UnityEngine;
using ARunGame.CurveSystem;

namespace ARunGame
{
	public class MainSceneRotateHelper : MonoBehaviour {

		public GameObject glowEffect;

		public BezierLine[] forwardLines;
		public BezierLine[] backwardLines;

		/// <summary>
		/// Scales t by the summed length, then picks the first line whose running end reaches that
		/// distance and offsets into it. For example, lengths 10 and 20 with t 0.5 give 15, which
		/// lands 5 into the second line. Any t above 1 returns the end of the last line.
		/// </summary>
		public Vector3 MoveForward(float t)
		{
			if (t > 1)
				return GetPosition(forwardLines[forwardLines.Length - 1], forwardLines[forwardLines.Length - 1].m_fTotalDistance);
			float totalDistance = 0;
			for (int i = 0; i < forwardLines.Length; ++i)
			{
				totalDistance += forwardLines[i].m_fTotalDistance;
			}
			float distance = totalDistance * t;
			int index = 0;
			float curDistance = 0;
			for (int i = 0; i < forwardLines.Length; ++i)
			{
				if (curDistance + forwardLines[i].m_fTotalDistance >= distance)
				{
					index = i;
					break;
				}
				curDistance += forwardLines[i].m_fTotalDistance;
			}
			distance -= curDistance;
			return GetPosition(forwardLines[index] , distance);

		}

		/// <summary>
		/// Same lookup as MoveForward, run over backwardLines.
		/// </summary>
		public Vector3 MoveBackward(float t)
		{
			if (t > 1)
				return GetPosition(backwardLines[backwardLines.Length - 1], backwardLines[backwardLines.Length - 1].m_fTotalDistance);
			float totalDistance = 0;
			for (int i = 0; i < backwardLines.Length; ++i)
			{
				totalDistance += backwardLines[i].m_fTotalDistance;
			}
			float distance = totalDistance * t;
			int index = 0;
			float curDistance = 0;
			for (int i = 0; i < backwardLines.Length; ++i)
			{
				if (curDistance + backwardLines[i].m_fTotalDistance >= distance)
				{
					index = i;
					break;
				}
				curDistance += backwardLines[i].m_fTotalDistance;
			}
			distance -= curDistance;
			return GetPosition(backwardLines[index] , distance);
		}

		/// <summary>
		/// The t argument is a distance along this one line, and it is passed unchanged to
		/// GetCurrentPoint.
		/// </summary>
		Vector3 GetPosition(BezierLine line, float t)
		{
			var control = line.GetCurrentPoint(t);
			return control.position;
		}
	}
}
