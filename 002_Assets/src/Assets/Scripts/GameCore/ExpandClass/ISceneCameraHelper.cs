/*
 * Contract outside the ARunGame namespace returning four camera-related objects.
 */
using UnityEngine;

public interface ISceneCameraHelper
{
    GameObject GetSceneCamera();

    GameObject GetSceneCameraLookAt();

    GameObject GetMainCamera();

    GameObject GetRenderCamera();
}
