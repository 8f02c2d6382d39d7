/*
 * Gathers inspector-assigned references tied to a character's states: particle effects, flight
 * animation, attack points, model sets, gold, revive, opening, selection and weapon hand
 * transforms. It declares no methods and acts on none of these fields.
 */
using UnityEngine;

public class CharacterControlHelper : MonoBehaviour {
    public ParticleSystem GainEnergyEffect;
    public ParticleSystem ShieldEffect;
    public ParticleSystem MagnetEffect;
    public ParticleSystem LeftWallEffect;
    public ParticleSystem RightWallEffect;
    public ParticleSystem TriggerJumpEffect;

    //fly part
    public Animation FlyPartAnimate;
    public GameObject FlyFlashObject;

    //collide part
    public Transform AttackMixTrans;
    public Transform LeftAttackPoint;
    public Transform RightAttackPoint;
    public Transform TargetPoint;

    public GameObject[] EntityModels;
    public GameObject[] BlackModels;
    public GameObject[] DeathModels;

    //gain gold part
    public GameObject[] GainGoldModels;
    public float GainGoldEffectLength;

    //revive part
    public GameObject ReviveEffectObj;
    public float ReviveEffectLength;

    //gaining part
    public GameObject[] OpenModels;
    public uint openEffectID;
    public float openEffectDuration;
    /// <summary>
    /// Timing values for the open effect; no unit or default is set, so each stays zero unless
    /// assigned in the inspector.
    /// </summary>
    public float openDelay;

    public GameObject[] SelectedLights;
    public GameObject[] RunLights;

    //choosing part
    public GameObject[] FeetModels;

    public GameObject[] ShowModels;
    public float showDuration;

    //weapon should follow player main hand move
    public Transform WeaponDummy_L;
    public Transform WeaponDummy_R;
}
