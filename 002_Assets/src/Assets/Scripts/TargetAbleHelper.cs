/*
 * Holds attack target, attacker and effect point transforms; no behaviour.
 */
using UnityEngine;

public class TargetAbleHelper : MonoBehaviour {
    public Transform AttackTarget;
    public Transform AttackerPoint;
    public Transform[] EffectPoints;
}
