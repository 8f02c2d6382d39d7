/*
 * Models an attackable grid unit that keeps HP, attack, effect IDs and helper transforms, and owns
 * the MonsterControl created in its constructor. Init reads optional helper components from the
 * spawned object and then queues the Create state, which MonsterControl enters on its next
 * OnUpdate. The states call back into this class for the collider, animation, move effect, action
 * effects and OnDeathAnimate. An optional AI table supplies the AIUpdate function that
 * MonsterControl calls whenever the current state allows exit.
 */
using UnityEngine;

namespace ARunGame
{
    /// <summary>
    /// 格子_可被攻击单位
    /// </summary>
    public abstract class GridTargetAble : GridBlockBase
    {
        protected uint m_dwMaxHP;           // 最大HP
        protected uint m_dwNowHP;           // 当前HP

        protected uint m_dwUnderAttackEffect;       // 受到攻击的特效
        protected uint m_dwDeathEffect;             // 死亡特效

        protected Transform m_TransAttackTarget;    // 攻击目标点
        protected Transform m_TransAttackerPoint;   // 受击点
        protected Transform[] m_arrEffectPoints;    // 特效位置点

        private uint m_dwAttack;
        private uint m_dwDeathSummon;               // 死亡触发的召唤
        private IMoveEffect m_cMoveEffect;          // 移动特效

        protected MonsterControl m_cMonsterControl; // 怪物控制
        protected TargetAbleDeathHelper m_cDeathAnimate;    // 自爆动画
        protected Animation m_cAnimation;           // 动画控制
        protected Collider m_cCollider;             // 碰撞

        // AI逻辑
        private object m_obj;
        private object m_func;
        public object AIUpdateFunc { get { return m_func; } private set { m_func = value; } }
        public object AITable { get { return m_obj; } private set { m_obj = value; } }
        /// <summary>
        /// A null table is ignored, so any earlier table and its AIUpdate function stay in place;
        /// otherwise the function is looked up once here, and MonsterControl.OnUpdate then uses the
        /// stored delegate.
        /// </summary>
        public void SetAITable(object table)
        {
            if (table == null) return;
            AITable = table;
            AIUpdateFunc = AnimateAbleHelper.instance.GetSubLuaFuncDelegate(AITable, "AIUpdate");
        }

        public GridTargetAble(SingleSceneMap map)
            : base(map)
        {
            m_cMonsterControl = new MonsterControl(this);
        }

        public uint GetDeathSummon() { return m_dwDeathSummon; }
        public void SetDeathSummon(uint summon) { m_dwDeathSummon = summon; }

        public IMoveEffect GetMoveEffect() { return m_cMoveEffect; }
        public MonsterControl GetMonsterControl() { return m_cMonsterControl; }
        public Animation GetAnimation() { return m_cAnimation; }
        public Collider GetCollider() { return m_cCollider; }

        public uint GetUnderAttackEffect() { return m_dwUnderAttackEffect; }
        public void SetUnderAttackEffect(uint eff)
        {
            m_dwUnderAttackEffect = eff;
            // Zero means no effect, so nothing is pre-cached in the object pool.
            if (m_dwUnderAttackEffect != 0)
                ObjectPoolManager.instance.CacheObject(m_dwUnderAttackEffect, 5, 1000, 5, 10000);
        }
        
        public uint GetDeathEffect() { return m_dwDeathEffect; }
        public void SetDeathEffect(uint eff)
        {
            m_dwDeathEffect = eff;
            if (m_dwDeathEffect != 0)
                ObjectPoolManager.instance.CacheObject(m_dwDeathEffect, 5, 1000, 5, 10000);
        }

        public Vector3 GetWorldAttackTarget()
        {
            if (m_TransAttackTarget != null)
            {
                return m_TransAttackTarget.position;
            }
            else
            {
                return m_transSelf.position;
            }
        }

        /// <summary>
        /// Returns track-space coordinates. With no target transform, these are the grid x, y and
        /// z. Otherwise the world point is taken into the frame of the curve point at z, which
        /// leaves its z as the offset from that point, and the unit's z is then added back.
        /// </summary>
        public Vector3 GetLocalAttackTarget()
        {
            if (m_TransAttackTarget == null)
            {
                return new Vector3(x, y, z);
            }
            else
            {
                // 因为是在本地空间向前移动，此处转换矩阵时移动路程改为0
                // 以避免此处和向前移动抵消了
                CurveSystem.CurveControlPoint point = singleSceneMap.GetCurveSystem().GetCurrentPoint(z);
                Vector3 pos = Matrix4x4.TRS(point.position, point.rotation, Vector3.one).inverse.MultiplyPoint3x4(m_TransAttackTarget.position);
                pos.z += z;
                return pos;
            }
        }

        public Vector3 GetWorldAttackerPoint()
        {
            if (m_TransAttackerPoint != null)
            {
                return m_TransAttackerPoint.position;
            }
            else
            {
                return m_transSelf.position;
            }
        }

        /// <summary>
        /// Uses the same conversion as GetLocalAttackTarget, applied to the attacker point.
        /// </summary>
        public Vector3 GetLocalAttackerPoint()
        {
            if (m_TransAttackerPoint == null)
            {
                return new Vector3(x, y, z);
            }
            else
            {
                // 因为是在本地空间向前移动，此处转换矩阵时移动路程改为0
                // 以避免此处和向前移动抵消了
                CurveSystem.CurveControlPoint point = singleSceneMap.GetCurveSystem().GetCurrentPoint(z);
                Vector3 pos = Matrix4x4.TRS(point.position, point.rotation, Vector3.one).inverse.MultiplyPoint3x4(m_TransAttackerPoint.position);
                pos.z += z;
                return pos;
            }
        }

        public uint GetAttack() { return m_dwAttack; }
        public void SetAttack(uint attack) { m_dwAttack = attack; }

        /// <summary>
        /// Any state other than Death counts as alive, including None before the controller's first
        /// update.
        /// </summary>
        public bool IsAlive()
        {
            return m_cMonsterControl.GetCurrentState() != MonsterControl.eMonsterControlState.eMonsterControlState_Death;
        }

        /// <summary>
        /// 受到攻击
        /// </summary>
        /// <param name="attack">本次攻击的类型</param>
        /// <returns>如果攻击不可造成伤害则返回false</returns>
        public abstract bool UnderAttack(uint attack);

        /// <summary>
        /// 本思玩法里，因成员HP均在单关思玩法时产生，故实时计算时可直接访问
        /// 如有特殊需要需提供对应HP的函数
        /// </summary>
        #region UnityUGUI
        public uint GetNowHP() { return m_dwNowHP; }
        public uint GetMaxHP() { return m_dwMaxHP; }
        /// <summary>
        /// The division is in float, so a max HP of 0 gives NaN or infinity rather than an
        /// exception; call InitHP first.
        /// </summary>
        public float GetHPPercent()
        {
            return (float)m_dwNowHP / m_dwMaxHP;
        }
        /// <summary>
        /// Sets both current and maximum HP, so the percent starts at 1.
        /// </summary>
        public void InitHP(uint hp) { m_dwNowHP = m_dwMaxHP = hp; }
        #endregion

        /// <summary>
        /// base.Init runs first because the lookups below use m_objSelf and m_transSelf. The helper
        /// component is optional; without it, the attack points fall back to the unit's own
        /// transform.
        /// </summary>
        public override void Init(GameObject obj)
        {
            base.Init(obj);

            TargetAbleHelper helper = m_objSelf.GetComponent<TargetAbleHelper>();
            if (helper != null)
            {
                m_TransAttackTarget = helper.AttackTarget;
                m_TransAttackerPoint = helper.AttackerPoint;
                m_arrEffectPoints = helper.EffectPoints;
            }

            m_cAnimation = m_transSelf.GetComponent<Animation>();
            // The Animation and the move effect are searched on the root first and then in
            // children; the death helper and the collider are searched only on the root.
            if (!m_cAnimation) m_cAnimation = m_transSelf.GetComponentInChildren<Animation>();
            m_cMoveEffect = m_transSelf.GetComponent<IMoveEffect>();
            if (m_cMoveEffect == null) m_cMoveEffect = m_transSelf.GetComponentInChildren<IMoveEffect>();
            m_cDeathAnimate = m_transSelf.GetComponent<TargetAbleDeathHelper>();

            if (m_cDeathAnimate != null && m_cDeathAnimate.deathResourceID != 0)
                ObjectPoolManager.instance.CacheObject(m_cDeathAnimate.deathResourceID, 5, 10, 5, uint.MaxValue);
            m_cCollider = m_transSelf.GetComponent<Collider>();

            // This only queues Create, which is entered on the next MonsterControl.OnUpdate; that
            // state needs the collider found above.
            m_cMonsterControl.ChangeState(MonsterControl.eMonsterControlState.eMonsterControlState_Create);
        }

        /// <summary>
        /// An index outside the effect-point array, or a unit with no points, plays the effect at
        /// the unit's own transform: with three points, index 3 or -1 uses the root.
        /// </summary>
        public void PlayActionEffect(uint id, int posIndex)
        {
            if (id == 0) return;

            if(m_arrEffectPoints == null || posIndex < 0 || m_arrEffectPoints.Length <= posIndex)
                PlayEffect(id, m_transSelf);
            else
                PlayEffect(id, m_arrEffectPoints[posIndex]);
        }

        /// <summary>
        /// The effect is spawned in the timer's DoDirectly callback and returned to the pool by the
        /// 0.5-second OneShot callback. The captured local eff links the two callbacks, and an ID
        /// of zero skips both.
        /// </summary>
        protected void PlayEffect(uint id, Transform pTrans)
        {
            if (id == 0) return;

            GameObject eff = null;
            U3DTools.TimerSystem.Timer.instance.CreateTimer(false)
                .DoDirectly((float f) =>
                {
                    eff = ObjectPoolManager.instance.InstantiateObject(id, pTrans.position, pTrans.eulerAngles, null, false);
                })
                .OneShot(0.5f, (float f) =>
                {
                    ObjectPoolManager.instance.DestroyObject(eff);
                });
        }

        /// <summary>
        /// Chooses one death presentation. A pooled death resource replaces the hidden object and
        /// is released after 1.5 seconds; otherwise the Die clip plays at half speed; with neither,
        /// the object is simply hidden. In every case the death effect then plays.
        /// </summary>
        public void OnDeathAnimate()
        {
            if(m_cDeathAnimate != null && m_cDeathAnimate.deathResourceID != 0)
            {
                m_objSelf.SetActive(false);
                GameObject eff = null;
                eff = ObjectPoolManager.instance.InstantiateObject(m_cDeathAnimate.deathResourceID, m_transSelf.position, Vector3.zero, null, false);
                U3DTools.TimerSystem.Timer.instance.CreateTimer(false)
                    .OneShot(1.5f, (float f) =>
                    {
                        ObjectPoolManager.instance.DestroyObject(eff);
                    });
            }
            else if(m_cAnimation != null)
            {
                // Needs a clip named Die; its speed is set before Play.
                m_cAnimation["Die"].speed = 0.5f;
                m_cAnimation.Play("Die");
            }
            else
            {
                m_objSelf.SetActive(false);
            }

            PlayEffect(m_dwDeathEffect, m_transSelf);
        }

        /// <summary>
        /// The move effect is stopped here because the move state's OnStateExit, which also stops
        /// it, runs only on a state change.
        /// </summary>
        public override void Destroy()
        {
            if(m_cMoveEffect != null) m_cMoveEffect.EffectStop();
            base.Destroy();
        }
    }
}
