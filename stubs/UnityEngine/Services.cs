// Stand-in for the Unity engine's services that have no engine behind them here (UnityEngine): animation,
// audio, particles, cameras and rendering. Each keeps the state that the game sets and reads back (which
// clip plays and until when, whether a sound or an effect plays) and does nothing more: no pixels, no sound.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1,
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Default;
    }

    // Plays from the moment it is enabled; a clip that does not repeat stops when its length has passed.
    public class AnimationState
    {
        bool m_bEnabled;
        float m_fStart;

        internal AnimationState(AnimationClip clip)
        {
            length = clip.length;
            wrapMode = clip.wrapMode;
        }

        public float length { get; private set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float weight { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }

        public bool enabled
        {
            get
            {
                bool repeats = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
                if (m_bEnabled && !repeats && Time.time - m_fStart >= length / System.Math.Max(System.Math.Abs(speed), 1e-5f))
                    m_bEnabled = false;
                return m_bEnabled;
            }
            set
            {
                m_bEnabled = value;
                m_fStart = Time.time;
            }
        }

        /// <summary>
        /// This stub has an empty body, unlike Unity, which limits the state to that transform and
        /// its children.
        /// </summary>
        public void AddMixingTransform(Transform mix) { }
    }

    public class Animation : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        Dictionary<string, AnimationState> m_dicStates;

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_dicStates == null)
                    m_dicStates = clips.ToDictionary(c => c.name, c => new AnimationState(c));
                return m_dicStates;
            }
        }

        // null for a clip the animation does not have, as in Unity.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                return States.TryGetValue(name, out s) ? s : null;
            }
        }

        public bool Play() { return clips.Length > 0 && Play(clips[0].name); }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
                return false;
            foreach (AnimationState other in States.Values)
                if (other.layer == s.layer)
                    other.enabled = false;
            s.weight = 1f;
            s.enabled = true;
            return true;
        }

        /// <summary>
        /// CrossFade here switches at once and ignores fadeLength, unlike Unity, which fades this
        /// clip in and the others out over that time.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState s in States.Values)
                s.enabled = false;
        }

        public bool IsPlaying(string animation)
        {
            AnimationState s = this[animation];
            return s != null && s.enabled;
        }

        public bool isPlaying { get { return States.Values.Any(s => s.enabled); } }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class Animator : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return clips.Select(c => new AnimatorClipInfo { clip = c }).ToArray();
        }

        // The stand-in's clip info is there at once, so there is nothing to evaluate.
        public void Update(float deltaTime) { }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Plays from Play until Stop, or, unless it loops, until its clip's length has passed.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float spatialBlend = 1f;
        bool m_bPlaying;
        float m_fStart;

        public void Play()
        {
            m_bPlaying = true;
            m_fStart = Time.time;
        }

        public void Stop() { m_bPlaying = false; }

        public bool isPlaying
        {
            get { return m_bPlaying && (loop || (clip != null && Time.time - m_fStart < clip.length)); }
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;

        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public class Texture : Object { }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// This stub drops the size, depth and format, unlike Unity, which keeps them as the
        /// texture's width, height and format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
    }

    public class Sprite : Object { }

    // Global shader properties, kept for whoever reads them back.
    public static class Shader
    {
        static readonly Dictionary<string, float> s_dicFloats = new Dictionary<string, float>();

        public static void SetGlobalFloat(string name, float value) { s_dicFloats[name] = value; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9f;
        public float fieldOfView = 60f;
        public float pixelHeight = 1080f;
        public RenderTexture targetTexture;

        // A pinhole projection looking down the camera's +z: pixels from the bottom left, z the depth.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float h = p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (System.Math.Abs(h) < 1e-6f)
                return new Vector3(0, 0, p.z);
            return new Vector3((p.x / (h * aspect) + 1f) * 0.5f * pixelHeight * aspect, (p.y / h + 1f) * 0.5f * pixelHeight, p.z);
        }
    }
}

namespace UnityEngine.UI
{
    // The game names this namespace in a using line and uses none of its types.
    static class Namespace { }
}
