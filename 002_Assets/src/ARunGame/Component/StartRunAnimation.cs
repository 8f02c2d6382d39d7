/*
 * Plays a chain of camera objects one after another. StartAnimate activates the current camera and
 * takes the length of its first animation clip as the play time. Update counts time and, once that
 * length is reached, hides the camera and starts the next one; after the last camera it raises
 * OnAnimateOver. Init resets the index and timer, so it has to run before the chain is played
 * again.
 */
using System;
using UnityEngine;

namespace ARunGame
{
    public class StartRunAnimation : MonoBehaviour
    {
        public GameObject[] Cameras;
        public Action OnAnimateOver;

        public void Init()
        {
            m_iAnimateIndex = 0;
            m_fTimer = 0.0f;
        }

        public void StartAnimate()
        {
            m_bAnimated = true;
            m_fTimer = 0.0f;
            Cameras[m_iAnimateIndex].SetActive(true);
            Animator ani = Cameras[m_iAnimateIndex].GetComponent<Animator>();
            if (!ani) ani = Cameras[m_iAnimateIndex].GetComponentInChildren<Animator>();
            //刚激活的Animator本帧尚未计算, 先计算一次才有片段信息
            ani.Update(0f);
            // The first clip on layer 0 decides how long this camera stays active.
            m_fCustomTime = ani.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        }

        void Start()
        {
        }

        void Update()
        {
            if (m_bAnimated)
            {
                m_fTimer += Time.deltaTime;
                if (m_fTimer >= m_fCustomTime)
                {
                    m_bAnimated = false;
                    Cameras[m_iAnimateIndex].SetActive(false);
                    if (++m_iAnimateIndex < Cameras.Length)
                        StartAnimate();
                    else if (OnAnimateOver != null)
                        OnAnimateOver();
                }
            }
        }

        int m_iAnimateIndex = 0;
        float m_fCustomTime = 0.0f;
        float m_fTimer = 0.0f;

        bool m_bAnimated = false;

    }
}
