/*
 * Holds the settings shared by multi-bullet attacks: the bullet count, the trace flag and the
 * attack model id. Setting a nonzero model id pre-caches it in the object pool. Subclasses read
 * these values in FireAttack.
 */
using UnityEngine;

namespace ARunGame
{
    public abstract class MonsterAttack_MultipleBullet : MonsterAttackBase
    {
        /// <summary>
        /// Being a byte, the count ranges from 0 to 255. A count of 0 makes the subclasses' fire
        /// loops spawn nothing.
        /// </summary>
        private byte m_byCount;
        
        private bool m_bIsTrace;
        
        private uint m_dwAttackModel;

        public byte GetCount()
        {
            return m_byCount;
        }

        public void SetCount(byte count)
        {
            m_byCount = count;
        }

        public bool GetIsTrace()
        {
            return m_bIsTrace;
        }

        public void SetIsTrace(bool b)
        {
            m_bIsTrace = b;
        }

        public void SetAttackModel(uint model)
        {
            m_dwAttackModel = model;
            if (m_dwAttackModel != 0)
                ObjectPoolManager.instance.CacheObject(m_dwAttackModel, 10, 1000, 5, 10 * 1000); 
        }

        public uint GetAttackModel()
        {
            return m_dwAttackModel;
        }

    }
}
