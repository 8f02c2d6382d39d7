/*
 * Wraps one instance of a pooled prefab. It holds the instance's transform, an optional
 * IObjectAnimation that is played on Show and stopped on Hide, its shown state, and the time it
 * was last hidden, which the self-destruct check uses.
 */
using System;

using UnityEngine;

namespace ARunGame
{
    public class SinlgePoolObject
    {
        public SinlgePoolObject(uint id)
        {
            m_dwID = id;
        }

        public uint GetID()
        {
            return m_dwID;
        }

        public GameObject GetGameObject()
        {
            return m_objSelf;
        }

        /// <summary>
        /// New instances start hidden, so their hide time counts from creation.
        /// </summary>
        public void PreLoad(GameObject prefab)
        {
            m_objSelf = GameObject.Instantiate(prefab);
            m_transSelf = m_objSelf.transform;
            m_animate = m_objSelf.GetComponent<IObjectAnimation>();
            Hide();
        }

        public void Show()
        {
            m_bState = true;
            m_objSelf.SetActive(true);
            if (m_animate != null)
                m_animate.Play();
        }

        public void Hide()
        {
            if (m_animate != null)
                m_animate.Stop();

            m_bState = false;
            m_objSelf.SetActive(false);
            m_fHideStartTime = Time.time;
        }

        public void SetParent(Transform parent)
        {
            Debug.Assert(parent != null, "Parent is null");
            m_transSelf.SetParent(parent);
        }

        /// <summary>
        /// isLocal chooses position and Euler angles relative to the parent instead of world
        /// values.
        /// </summary>
        public void SetAttribute(Vector3 pos, Vector3 rotate, bool isLocal)
        {
            if (isLocal)
            {
                m_transSelf.localPosition = pos;
                m_transSelf.localEulerAngles = rotate;
            }
            else
            {
                m_transSelf.position = pos;
                m_transSelf.eulerAngles = rotate;
            }
        }

        /// <summary>
        /// time is in milliseconds and is compared with the seconds since hiding, so 3000 allows
        /// destruction once 3.0 seconds have passed. The object is asserted to be hidden.
        /// </summary>
        public bool CheckCanSelfDestruct(uint time)
        {
            Debug.Assert(!m_bState, "Object is active");
            return ((0.001f * time) <= Time.time - m_fHideStartTime);
        }

        /// <summary>
        /// Lets the pool tell whether the instance still sits under the pool's own parent.
        /// </summary>
        public bool CheckParent(Transform parent)
        {
            Debug.Assert(parent != null, "Parent is null");
            return m_transSelf.parent == parent;
        }

        public void Dispose()
        {
            GameObject.Destroy(m_objSelf);
        }

        uint m_dwID;
        float m_fHideStartTime;

        GameObject m_objSelf;
        Transform m_transSelf;
        IObjectAnimation m_animate;
        bool m_bState = false;

    }
}
