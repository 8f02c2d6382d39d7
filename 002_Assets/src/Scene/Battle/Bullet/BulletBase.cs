/*
 * Abstract bullet holding its owner, an attack value, a collider and its elapsed life time, with
 * Move and SelfDispose left to subclasses. OnUpdate moves it each frame and reports when disposal
 * was requested.
 */
using UnityEngine;

namespace ARunGame
{
	public abstract class BulletBase
	{
		protected Transform m_transOwner;
		protected uint m_dwAttack;
		protected Collider m_cCollider;
		protected float m_fLiveTime = 0f;

		protected bool m_bNeedDispose = false;

		protected abstract void Move();

		public abstract void SelfDispose();

		public BulletBase(Transform owner)
		{
			m_transOwner = owner;
		}

		public uint GetAttack()
		{
			return m_dwAttack;
		}

		public void SetAttack(uint att)
		{
			m_dwAttack = att;
		}

		protected void DisposObject(GameObject obj)
		{
			// Unity's object test skips a null or destroyed object before it is handed to
			// ObjectPoolManager.
			if (obj)
			{
				ObjectPoolManager.instance.DestroyObject(obj);
				obj = null;
			}
		}

		/// <summary>
		/// A bullet without a collider never reports a hit.
		/// </summary>
		public virtual bool CheckCollider(Bounds other)
		{
			if (m_cCollider == null)
				return false;
			return m_cCollider.bounds.Intersects(other);
		}

		public virtual bool OnUpdate()
		{
			if (m_bNeedDispose)
			{
				return true;
			}
			// Move sees m_fLiveTime before this frame's delta is added, so the first frame runs
			// with a life time of 0.
			Move();
			m_fLiveTime += Time.deltaTime;
			return false;
		}
	}
}
