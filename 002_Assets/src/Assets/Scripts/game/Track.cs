/*
 * Sets up one off-screen view. The constructor instantiates the Track/Track prefab from Resources,
 * turns it to the player camera's rotation, and makes its Camera render into a 1024x1024 texture
 * that belongs to this Track. The state flag is only stored for callers. Dispose destroys both the
 * camera object and the texture.
 */
using U3DTools.Assets;
using UnityEngine;

namespace ARunGame
{
    public class Track
    {
        public const int TRACK_X_OFFSET = 10000;
        private Skybox m_cSkybox = null;
        private Vector3 m_v3OriginalPoint;
        private Camera m_cCamera;
        private Transform m_transCamera;
        private int m_iLayer;
        private RenderTexture m_cRenderTexture;
        private bool m_bState = false;
        public Track(int index)
        {
            // Each track sits at (index + 1) * 10000 on X, so index 0 is at 10000 rather than the
            // origin and index 2 is at 30000.
            m_v3OriginalPoint = new Vector3((index+1) * TRACK_X_OFFSET, 0, 0);
            Init(index);
        }
        public int GetLayer()
        {
            return m_iLayer;
        }
        public Vector3 GetOriginalPoint()
        {
            return m_v3OriginalPoint;
        }
        public Vector3 GetCameraPosition()
        {
            return m_transCamera.position;
        }
        public bool GetState()
        {
            return m_bState;
        }
        public void SetState(bool state)
        {
            m_bState = state;
        }
        public RenderTexture GetRenderTexture()
        {
            return m_cRenderTexture;
        }

        public void ActiveCamera()
        {
            m_cCamera.gameObject.SetActive(true);
        }
        public void DeactiveCamera()
        {
            m_cCamera.gameObject.SetActive(false);
        }
        private void Init(int index)
        { 
            // ARGB32 colour with a 24-bit depth buffer; Dispose frees it.
            m_cRenderTexture = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
            var obj = GameObject.Instantiate(Resources.Load<GameObject>("Track/Track"));
            obj.transform.position = m_v3OriginalPoint;
            obj.transform.eulerAngles = PlayerCharacterControl.PlayerCharacterStateBase.CAMERA_ROTATE;
            m_cCamera = obj.GetComponent<Camera>();
            m_cCamera.targetTexture = m_cRenderTexture;
            m_transCamera = obj.transform;
            // The prefab must carry Camera and Skybox components; ChangeSkyBox swaps this skybox's
            // material for one loaded by asset id.
            m_cSkybox = obj.GetComponent<Skybox>();
        }
        public void ChangeSkyBox(uint id)
        {
            m_cSkybox.material = AssetsManager.instance.LoadAsset<Material>(id);
        }
        public Camera GetCamera()
        {
            return m_cCamera;
        }
        public void Dispose()
        {
            GameObject.Destroy(m_transCamera.gameObject);
            GameObject.Destroy(m_cRenderTexture);
        }
    }
}
