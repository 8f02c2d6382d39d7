/*
 * Component that exposes one inspector-assigned Transform, attackTarget.
 */
using UnityEngine;

namespace ARunGame
{
	public class AttackAnimationHelper : MonoBehaviour {

		public Transform attackTarget;
	}
}
