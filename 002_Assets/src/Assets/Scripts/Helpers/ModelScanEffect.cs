/*
 * Plays the scan effect for Duration seconds, counted down each Update, then hides it and calls
 * the given callback exactly once.
 */
using System;
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 角色解锁时的扫描特效: 持续Duration秒后结束并回调.
    /// </summary>
    public class ModelScanEffect : MonoBehaviour, IModelScanEffect
    {
        public GameObject ScanEffect;
        public float Duration = 1f;

        private Action m_deleOnOver = null;
        private float m_fTimeLeft = 0f;

        public void StartEffect(Action onOver)
        {
            m_deleOnOver = onOver;
            m_fTimeLeft = Duration;
            ScanEffect.SetActive(true);
        }

        void Update()
        {
            if (m_deleOnOver == null)
                return;
            m_fTimeLeft -= Time.deltaTime;
            if (m_fTimeLeft > 0f)
                return;
            ScanEffect.SetActive(false);
            // The callback is cleared before it runs, so a callback that calls StartEffect again
            // gets a fresh countdown instead of having it wiped.
            Action onOver = m_deleOnOver;
            m_deleOnOver = null;
            onOver();
        }
    }
}
