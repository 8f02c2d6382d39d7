/*
 * Hands out four camera objects: the main scene's camera and its look-at target, the run's main
 * camera, and the render camera. It only returns them and changes none of them.
 */
using UnityEngine;

/// <summary>
/// 场景中的相机: 主场景相机及其注视点, 跑酷主相机, 角色展示的渲染相机.
/// </summary>
public class SceneCameraHelper : MonoBehaviour, ISceneCameraHelper
{
    public GameObject SceneCamera;
    public GameObject SceneCameraLookAt;
    public GameObject MainCamera;
    public GameObject RenderCamera;

    public GameObject GetSceneCamera() { return SceneCamera; }
    public GameObject GetSceneCameraLookAt() { return SceneCameraLookAt; }
    public GameObject GetMainCamera() { return MainCamera; }
    public GameObject GetRenderCamera() { return RenderCamera; }
}
