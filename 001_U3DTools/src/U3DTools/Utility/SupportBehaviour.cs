/*
 * Provides one persistent MonoBehaviour whose Update, FixedUpdate and LateUpdate raise C# events.
 * Plain classes such as Timer subscribe to get per-frame calls without being components
 * themselves.
 */
using UnityEngine;

namespace U3DTools.Utility
{
    public class SupportBehaviour : MonoBehaviour
    {
        public delegate void UpdateDelegate();

        public static SupportBehaviour instance
        {
            get 
            {
                if (m_instance == null) 
                {
                    GameObject obj = new GameObject ("RenrariaSupportBehaviour");
                    // Keeps the object through scene loads, so subscribers keep receiving calls.
                    DontDestroyOnLoad (obj);
                    m_instance = obj.AddComponent<SupportBehaviour> ();
                }
                return m_instance;
            }
        }

        public event UpdateDelegate m_deleOnUpdate;
        public event UpdateDelegate m_deleOnFixedUpdate;
        public event UpdateDelegate m_deleOnLateUpdate;

        /// <summary>
        /// Runs once per rendered frame; the handlers run in the order they subscribed.
        /// </summary>
        void Update(){
            if(m_deleOnUpdate!=null)
                m_deleOnUpdate ();
        }

        void FixedUpdate(){
            if(m_deleOnFixedUpdate!=null)
                m_deleOnFixedUpdate ();
        }

        void LateUpdate(){
            if(m_deleOnLateUpdate!=null)
                m_deleOnLateUpdate ();
        }

        private static SupportBehaviour m_instance = null;
    }
}
