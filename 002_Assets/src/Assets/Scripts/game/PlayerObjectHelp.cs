/*
 * Forwards Unity's trigger enter/exit and CharacterController hit callbacks from this GameObject
 * to subscribers of its three events, so other code can react without being a component on that
 * object.
 */
using UnityEngine;

namespace ARunGame
{
    public class PlayerObjectHelp : MonoBehaviour
    {
        public delegate void OnTrigger(Collider other);
        public delegate void OnCCHit(ControllerColliderHit hit);
        OnTrigger m_eventOnTEnter;
        public event OnTrigger On_TriggerEnter
        {
            add { m_eventOnTEnter += value; }
            remove { m_eventOnTEnter -= value; }
        }
        OnTrigger m_eventOnTExit;
        public event OnTrigger On_TriggerExit
        {// 碰撞触发要有：至少一个刚体
            add { m_eventOnTExit += value; }
            remove { m_eventOnTExit -= value; }
        }
        OnCCHit m_eventOnCCHit;
        public event OnCCHit On_CCHit
        {
            add { m_eventOnCCHit += value; }
            remove { m_eventOnCCHit -= value; }
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnTriggerEnter(Collider other)
        {
            // A delegate with no subscribers is null, so each callback checks before invoking.
            if (m_eventOnTEnter != null)
                m_eventOnTEnter(other);
        }
        void OnTriggerExit(Collider other)
        {
            if (m_eventOnTExit != null)
                m_eventOnTExit(other);
        }
        /// <summary>
        /// Unity sends this only when a CharacterController on this object hits a collider while
        /// moving.
        /// </summary>
        void OnControllerColliderHit(ControllerColliderHit hit)
        {
            if (m_eventOnCCHit != null)
                m_eventOnCCHit(hit);
        }
    }
}
