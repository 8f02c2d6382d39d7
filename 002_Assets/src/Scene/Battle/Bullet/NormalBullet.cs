/*
 * Ballistic bullet that follows a curve. Its height follows v·t − ½G·t², and each forward step is
 * rotated by a look matrix before the local position is mapped onto the curve. CalculateSpeedY and
 * CalculateMatrix must run before MoveBullet.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
	public abstract class NormalBullet : CurveFollowBullet
	{
		
		private readonly float G;
		protected float m_fSpeedY;
		protected Matrix4x4 m_matrix;
		protected Transform m_transBullet;

		protected float m_fLastY = 0f;

		public NormalBullet(Transform owner, Vector3 lPos, CurveSystem.CurveSystem curveSys,float g)
			: base(owner, lPos, curveSys)
		{
			G = g;
		}

		protected void CalculateSpeedY(float dis, float duration)
		{
			// Solves v·d − ½G·d² = dis for v, so the height at time duration equals dis. For
			// example, dis 2, duration 1 and G 10 give v 7, and 7 − 5 = 2. Duration must be
			// nonzero.
			m_fSpeedY = (dis + 0.5f * G * duration * duration) / duration;
		}

		protected void CalculateMatrix(Vector3 from, Vector3 to)
		{
			Quaternion rotation = Quaternion.LookRotation(to - from, Vector3.up);
			m_matrix = Matrix4x4.TRS(from, rotation, Vector3.one);
		}

		protected virtual void MoveBullet(float speedZ)
		{
			// heightY is the absolute height at the current life time, and only its change since
			// m_fLastY is added, so the position builds up frame by frame.
			float heightY = m_fSpeedY * m_fLiveTime - 0.5f * G * m_fLiveTime * m_fLiveTime;
			// MultiplyVector ignores the matrix translation, so only the rotation from
			// CalculateMatrix turns the step.
			m_v3LocalPos += m_matrix.MultiplyVector(new Vector3(0, heightY - m_fLastY, speedZ * Time.deltaTime));
			// The local z is the curve parameter and x and y are offsets at that point. z is
			// zeroed before the transform because the curve point already gives the position along
			// the curve.
			var curvePoint = m_cCurveSystem.GetCurrentPoint(m_v3LocalPos.z);
			m_transBullet.position = CurveSystem.CurveSystem.PositionTransfrom(
				curvePoint.position,
				curvePoint.rotation,
				new Vector3(
				m_v3LocalPos.x,
				m_v3LocalPos.y,
				0
				));
			m_transBullet.rotation = curvePoint.rotation;
			m_fLastY = heightY;
		}
	}
}
