/*
 * Holds the base data for one monster action. When a Move, Attack or Summon state is entered,
 * MonsterControl reads the animation name from it and converts the duration and delay from
 * milliseconds to seconds.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 怪物行为基类
    /// </summary>
    public abstract class MonsterAction
    {
        private uint m_dwDuration;                                              // 动作持续时间
        private uint m_dwDelay;                                                 // 表现从开始算起的延时
        private string m_szAnimationName;                                       // 动画名

        public uint GetDuration() { return m_dwDuration; }
        public void SetDuration(uint duration) { m_dwDuration = duration; }
        public uint GetDelay() { return m_dwDelay; }
        public void SetDelay(uint id) { m_dwDelay = id; }
        public string GetAnimationName() { return m_szAnimationName; }
        public void SetAnimationName(string name) { m_szAnimationName = name; }
    }
}
