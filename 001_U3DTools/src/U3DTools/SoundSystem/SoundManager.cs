/*
 * Plays sounds by id on AudioSources parented under a persistent "SoundParent" object. Each
 * instance is a SoundRefection that pairs an id with its GameObject and AudioSource. A per-frame
 * update destroys one-shot instances that have stopped playing and keeps background instances.
 * Background music loops, is tracked by id and obeys an on/off toggle. Clips are loaded through
 * AssetsManager.LoadAsset.
 */
using UnityEngine;
using System.Collections.Generic;
using U3DTools.Assets;

namespace U3DTools.SoundSystem
{
    /// <summary>
    /// Destroy returns false when the GameObject is already gone, relying on Unity's overloaded
    /// null check for destroyed objects.
    /// </summary>
    class SoundRefection
    {
        public uint             m_dwSoundID = 0;
        public AudioSource      m_asSound = null;
        public GameObject       m_objSelf = null;
        public bool             Playing {
            get {
                return m_asSound.isPlaying;
            }
        }
        public bool             m_bIsBGSound = false;

        public bool Destroy()
        {
            if (!m_objSelf)
                return false;
            MonoBehaviour.Destroy(m_objSelf);
            return true;
        }
    }
    public class SoundManager
    {
        private static SoundManager m_instance = null;
        public static SoundManager instance { get {
            if (m_instance == null)
                m_instance = new SoundManager();
            return m_instance;
        } }

        private List<SoundRefection> m_lstSounds = null;
        private Transform m_objSoundParent = null;

        private SoundManager()
        {
            m_lstSounds = new List<SoundRefection>();

            GameObject objSoundParent = new GameObject("SoundParent");
            MonoBehaviour.DontDestroyOnLoad(objSoundParent);
            m_objSoundParent = objSoundParent.transform;

            // Cleanup is hooked when the singleton is first created.
            U3DTools.Utility.SupportBehaviour.instance.m_deleOnUpdate += OnUpdate;
        }

        private void OnUpdate()
        {
            // Runs backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for(int i = m_lstSounds.Count - 1; i >= 0; i--)
            {
                if(!m_lstSounds[i].Playing && !m_lstSounds[i].m_bIsBGSound)
                {
                    m_lstSounds[i].Destroy();
                    m_lstSounds.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Id 0 means no background track has been set; turning the toggle on then replays nothing.
        /// </summary>
        private uint m_dwBGSoundID = 0;
        private bool m_bBGSoundOn = true;

        /// <summary>
        /// 背景音乐开关: 关闭时停止并保持静音, 打开时重新播放当前背景音乐
        /// </summary>
        public void SetBGSoundToggle(bool on)
        {
            m_bBGSoundOn = on;
            if (on && m_dwBGSoundID != 0)
                PlayBGSound(m_dwBGSoundID);
            else
                StopBGSound();
        }

        /// <summary>
        /// Stops every background source, then records the id even while muted so the toggle can
        /// resume it later. If the toggle is on, it plays an existing background instance for this
        /// id or creates a looping one. Background instances for other ids stay in the list,
        /// stopped.
        /// </summary>
        public void PlayBGSound(uint id)
        {
            StopBGSound();
            m_dwBGSoundID = id;
            if (!m_bBGSoundOn)
                return;

            //Get sound index
            int idx = -1;
            for (int i = 0; i < m_lstSounds.Count; i++)
            {
                if (m_lstSounds[i].m_dwSoundID == id && m_lstSounds[i].m_bIsBGSound)
                {
                    idx = i;
                    break;
                }
            }

            //Add new sound refection
            SoundRefection oSoundRefection;
            if (idx == -1)
            {
                oSoundRefection = AddNewSoundRefection(id, true);
                oSoundRefection.m_bIsBGSound = true;
            }
            else
                oSoundRefection = m_lstSounds[idx];


            //Play this sound
            oSoundRefection.m_asSound.Play();
        }
        public void StopBGSound()
        {
            for (int i = 0; i < m_lstSounds.Count; i++)
            {
                if (m_lstSounds[i].m_bIsBGSound)
                    m_lstSounds[i].m_asSound.Stop();
            }
        }

        /// <summary>
        /// Reuses an instance of the same id that is not playing if one exists; otherwise creates a
        /// non-looping one, so overlapping plays of one id get separate sources.
        /// </summary>
        public void PlaySound(uint id)
        {
            //Check is have the unused instance of this sound
            int idx = GetIdleSoundIndex(id);
            SoundRefection oSoundRefection;
            if (idx == -1)
                oSoundRefection = AddNewSoundRefection(id);
            else
                oSoundRefection = m_lstSounds[idx];

            oSoundRefection.m_asSound.Play();
        }
        private SoundRefection AddNewSoundRefection(uint id, bool loop = false)
        {
            SoundRefection oSoundRefection = new SoundRefection();
            oSoundRefection.m_dwSoundID = id;
            oSoundRefection.m_objSelf = new GameObject(string.Format("Sound_{0}", id));
            oSoundRefection.m_objSelf.transform.SetParent(m_objSoundParent);

            AudioClip oClip = AssetsManager.instance.LoadAsset<AudioClip>(id);
            oSoundRefection.m_asSound = oSoundRefection.m_objSelf.AddComponent<AudioSource>();
            oSoundRefection.m_asSound.loop = loop;
            // A spatialBlend of 0 makes the source fully 2D, so its position does not affect
            // volume.
            oSoundRefection.m_asSound.spatialBlend = 0.0f;
            oSoundRefection.m_asSound.clip = oClip;
            
            m_lstSounds.Add(oSoundRefection);

            return oSoundRefection;
        }
        /// <summary>
        /// Returns the index of the first instance with this id that is not playing, or -1 when
        /// there is none.
        /// </summary>
        private int GetIdleSoundIndex(uint id)
        {
            for (int i = 0; i < m_lstSounds.Count; i++)
            {
                if (m_lstSounds[i].m_dwSoundID == id && !m_lstSounds[i].Playing)
                    return i;
            }

            return -1;
        }

    }
}
