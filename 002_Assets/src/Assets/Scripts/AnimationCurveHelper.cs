/*
 * Holds six AnimationCurves each for a camera and a character, one per position and rotation axis,
 * with a float time value for each set. Start and Update are empty, so nothing here evaluates the
 * curves.
 */
using UnityEngine;

public class AnimationCurveHelper : MonoBehaviour {
    [SerializeField]
    public float CameraAnimationTime = 0.0f;
    public AnimationCurve CameraPosX;
    public AnimationCurve CameraPosY;
    public AnimationCurve CameraPosZ;
    public AnimationCurve CameraRotateX;
    public AnimationCurve CameraRotateY;
    public AnimationCurve CameraRotateZ;

    [SerializeField]
    public float CharacterAnimationTime = 0.0f;
    public AnimationCurve CharacterPosX;
    public AnimationCurve CharacterPosY;
    public AnimationCurve CharacterPosZ;
    public AnimationCurve CharacterRotateX;
    public AnimationCurve CharacterRotateY;
    public AnimationCurve CharacterRotateZ;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
