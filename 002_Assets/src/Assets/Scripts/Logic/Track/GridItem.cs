/*
 * Collectible cell that stores its item type and can switch between small and big gold by
 * rebuilding its pooled object. Once magnetised, it can fly toward the player along an ease-out
 * curve. SetNeedTime fixes the start time and start position that ChasePlayerCharacter
 * interpolates from on each call.
 */
using UnityEngine;

namespace ARunGame
{
    public class GridItem : GridBlockBase
    {
        public eItemType ItemType
        {
            get; private set;
        }

        float m_fAllTime = 0;
        Vector3 m_v3StartPos;
        bool m_bIsMagnet = false;
        float m_fStartTime = 0;

        public GridItem(SingleSceneMap map) : base(map)
        {
        }

        public void SetItemType(int type)
        {
            // Only the last decimal digit selects the type, e.g. 23 maps to 3.
            ItemType = (eItemType)(type % 10);
        }

        public bool SetToBigGold()
        {
            if (ItemType != eItemType.SmallGold)
                return false;

            ItemType = eItemType.BigGold;
            RefreshModel();
            return true;
        }

        public bool SetToSmallGold()
        {
            if (ItemType != eItemType.BigGold)
                return false;

            ItemType = eItemType.SmallGold;
            RefreshModel();
            return true;
        }

        /// <summary>
        /// Replaces the pooled object in place, keeping its parent, local position, local rotation
        /// and active flag; does nothing while GetInitState is false.
        /// </summary>
        private void RefreshModel()
        {
            if (!GetInitState())
                return;
            Transform trans = m_transSelf.parent;
            Vector3 pos = m_transSelf.localPosition;
            Vector3 ladj = m_transSelf.localEulerAngles;
            bool active = m_objSelf.activeSelf;
            Destroy();
            m_objSelf = ObjectPoolManager.instance.InstantiateObject(resourceID, pos, ladj, trans, true);
            m_transSelf = m_objSelf.transform;            
            m_objSelf.SetActive(active);
        }

        public void SetNeedTime(float f)
        {
            m_fStartTime = Time.time;
            m_fAllTime = f;
            // Must run before ChasePlayerCharacter, which measures elapsed time and distance from
            // these stored values.
            m_v3StartPos = m_transSelf.position;
        }

        public void SetMagnetState(bool b)
        {
            m_bIsMagnet = b;
        }

        public bool GetMagnetState()
        {
            return m_bIsMagnet;
        }

        public void ChasePlayerCharacter(Vector3 pos)
        {
            // The target is read on every call, so the item keeps following a moving player.
            m_transSelf.position = Lerp(pos);
        }

        private Vector3 Lerp(Vector3 pos)
        {
            float t = Time.time - m_fStartTime;
            float x = Lerp(t, m_v3StartPos.x, pos.x - m_v3StartPos.x, m_fAllTime);
            float y = Lerp(t, m_v3StartPos.y, pos.y - m_v3StartPos.y, m_fAllTime);
            float z = Lerp(t, m_v3StartPos.z, pos.z - m_v3StartPos.z, m_fAllTime);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Quartic ease-out with start b, change c and duration d: t=0 gives b and t=d gives b+c,
        /// with most of the movement happening early.
        /// </summary>
        private float Lerp(float t, float b, float c, float d)
        {
            t /= d;
            t--;
            return -c * ((t) * t * t * t - 1) + b;
        }
    }
}
