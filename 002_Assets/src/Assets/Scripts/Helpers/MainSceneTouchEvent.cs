/*
 * Turns horizontal swipes from the input module into main-scene actions. Two flags decide what a
 * swipe does, and other code toggles them through the Enable and Disable methods.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 主场景触摸: 左右滑动转动角色转盘; 在角色详情中滑动旋转角色.
    /// </summary>
    public class MainSceneTouchEvent : MonoBehaviour, ITouchInput
    {
        public float SwipeThreshold = 50f;

        private bool m_bTouch = false;
        private bool m_bRotate = false;

        public void EnableTouch() { m_bTouch = true; }
        public void DisableTouch() { m_bTouch = false; }
        public void EnableRotate() { m_bRotate = true; }
        public void DisableRotate() { m_bRotate = false; }

        /// <summary>
        /// 输入模块: 一次水平滑动(像素, 向右为正).
        /// </summary>
        public void OnSwipe(float delta)
        {
            // Rotation mode wins and passes any delta, however small. Otherwise the swipe must
            // reach SwipeThreshold: with 50, a delta of -60 calls MoveForward, +60 calls
            // MoveBackward, and -30 does nothing.
            if (m_bRotate)
                MainScene.instance.OnCharacterRotate(delta);
            else if (m_bTouch && delta <= -SwipeThreshold)
                MainScene.instance.MoveForward();
            else if (m_bTouch && delta >= SwipeThreshold)
                MainScene.instance.MoveBackward();
        }
    }
}
