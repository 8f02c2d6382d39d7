/*
 * Base for a placed map element. It stores the element's grid coordinates, resource id, trigger
 * group and type, length and an optional animate table, and it wraps the GameObject that shows the
 * element. Init must run first: it caches the transform and the IMeshBakerHelper components of the
 * object's children, and it leaves the object hidden. SetGrid samples the map's curve system at z
 * to get a world position and rotation. SetState shows or hides the object and tells the helpers
 * when it appears. Destroy tells them the object is hiding, then passes the object to
 * ObjectPoolManager.DestroyObject.
 */
using UnityEngine;
using U3DTools.Assets;

namespace ARunGame
{
    public abstract class GridBlockBase
    {
        public GridBlockBase(SingleSceneMap map)
        {
            singleSceneMap = map;
        }
        public SingleSceneMap singleSceneMap
        {
            get;
            private set;
        }
        public float x
        {
            get;
            private set;
        }
        public float y
        {
            get;
            private set;
        }
        public float z
        {
            get;
            private set;
        }
        public uint resourceID
        {
            get;
            private set;
        }
        public int type
        {
            get;
            private set;
        }
        public object animateTable
        {
            get;
            private set;
        }
        public bool animateState
        {
            get;
            private set;
        }
        public bool State
        {
            get;
            private set;
        }
        public bool hasAnimate
        {
            get;
            private set;
        }
        public object animateStartFunc
        {
            get;
            private set;
        }
        public object animateUpdateFunc
        {
            get;
            private set;
        }
        public int showLuaParam
        {
            get;
            private set;
        }
        public object showLuaFunc
        {
            get;
            private set;
        }
        public int animateLuaParam
        {
            get;
            private set;
        }
        public Vector3 gridPos
        {
            get;
            private set;
        }
        public Quaternion gridRotation
        {
            get;
            private set;
        }
        public uint MapBlockOffset
        {
            get;
            private set;
        }
        private uint m_dwTriggerGroup;
        private eTriggerObjectType m_eTriggerObjectType;

        /// <summary>
        /// Length stays 1 until SetLength changes it.
        /// </summary>
        private uint m_dwLength = 1;
        protected Transform m_transSelf = null;

        public GameObject m_objSelf;

        public void SetMapBlockOffset(uint offset)
        {
            MapBlockOffset = offset;
        }
        public uint GetTriggerGroup()
        {
            return m_dwTriggerGroup;
        }
        public void SetTriggerGroup(uint group)
        {
            m_dwTriggerGroup = group;
        }
        public eTriggerObjectType GetTriggerType()
        {
            return m_eTriggerObjectType;
        }
        public void SetTriggerType(eTriggerObjectType triggerType)
        {
            m_eTriggerObjectType = triggerType;
        }
        public uint GetLength()
        {
            return m_dwLength;
        }
        public void SetLength(uint len)
        {
            m_dwLength = len;
        }
        private bool m_bInited = false;
        public bool GetInitState()
        {
            return m_bInited;
        }
        public virtual void Init(GameObject obj)
        {
            m_bInited = true;
            Debug.Assert(obj != null, "GameObject is null");
            m_objSelf = obj;
            m_transSelf = m_objSelf.transform;
            // The object starts inactive with State false, and it appears only after a later
            // SetState(true).
            m_objSelf.SetActive(false);
            State = false;
            // The helpers are gathered once, here. OnHide and Destroy loop over this array, so
            // calling them before Init throws a NullReferenceException.
            m_cBakerHelpers = obj.GetComponentsInChildren<IMeshBakerHelper>();
        }
        public void SetResoureceID(uint id)
        {
            resourceID = id;
        }
        public void SetShowLuaParam(int param)
        {
            showLuaParam = param;
        }
        public void SetAnimateLuaParam(int param)
        {
            animateLuaParam = param;
        }
        public void SetShowFunc(object func)
        {
            showLuaFunc = func;
        }
        public void SetAnimateState(bool b)
        {
            animateState = b;
        }
        public void ShowAnimateTable(object table)
        {
            // A null table only clears hasAnimate; the previous animateTable and its start and
            // update functions stay as they were.
            hasAnimate = table != null;
            if (!hasAnimate) return;
            animateTable = table;
            // The shared helper's GetSubLuaFuncDelegate must already be assigned, otherwise this
            // call fails on a non-null table.
            animateStartFunc = AnimateAbleHelper.instance.GetSubLuaFuncDelegate(table, "OnStart");
            animateUpdateFunc = AnimateAbleHelper.instance.GetSubLuaFuncDelegate(table, "OnUpdate");
        }
        public void SetGrid(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            // z is used as the distance along the map's curve. The curve point there supplies both
            // the frame that (x, y, 0) is placed in and the stored rotation. singleSceneMap and
            // its curve system must therefore exist.
            float position = this.z;
            var curveControlPoint = singleSceneMap.GetCurveSystem().GetCurrentPoint(position);
            gridPos = CurveSystem.CurveSystem.PositionTransfrom(curveControlPoint.position, curveControlPoint.rotation, new Vector3(this.x, this.y));
            gridRotation = curveControlPoint.rotation;
        }

        public void SetType(int type)
        {
            this.type = type;
        }
        public GameObject GetGameObject()
        {
            Debug.Assert(m_objSelf != null, "m_objSelf is null");
            return m_objSelf;
        }
        public Transform GetTrans()
        {
            Debug.Assert(m_transSelf != null, "m_transSelf is null");
            return m_transSelf;
        }
        /// <summary>
        /// State is recorded even when no object is attached yet. Activation and the OnShowUp calls
        /// happen only once an object exists. Hiding does not notify the helpers here; only OnHide
        /// and Destroy do that.
        /// </summary>
        public void SetState(bool b)
        {
            State = b;
            if (m_objSelf == null)
                return;
            m_objSelf.SetActive(State);
            if (b)
            {
                for (int i = 0; i < m_cBakerHelpers.Length; i++)
                    m_cBakerHelpers[i].OnShowUp();
            }
        }
        private IMeshBakerHelper[] m_cBakerHelpers;
        public virtual void Destroy()
        {
            Debug.Assert(m_objSelf != null, "m_objSelf is null");
            // The helpers hear about hiding before the object goes to the pool manager. m_objSelf
            // keeps pointing at the object afterwards.
            OnHide();
            ObjectPoolManager.instance.DestroyObject(m_objSelf);
        }
        public void OnHide()
        {
            for (int i = 0; i < m_cBakerHelpers.Length; i++)
                m_cBakerHelpers[i].OnHide();
        }
    }
}
