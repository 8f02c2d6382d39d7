/*
 * Bullet base that stores a local position and the CurveSystem it is measured against, for
 * subclasses that map that position onto the curve.
 */
using UnityEngine;

using ARunGame.CurveSystem;

namespace ARunGame
{
	public abstract class CurveFollowBullet : BulletBase
	{
		protected CurveSystem.CurveSystem m_cCurveSystem;
		protected Vector3 m_v3LocalPos;

		public CurveFollowBullet(Transform owner, Vector3 lPos, CurveSystem.CurveSystem curveSys)
			: base(owner)
		{
			m_v3LocalPos = lPos;
			m_cCurveSystem = curveSys;
		}
	}
}
