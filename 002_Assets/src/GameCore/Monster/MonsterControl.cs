/*
 * Implements a state machine that drives one GridTargetAble through Create, Idle, Move, Attack,
 * Summon and Death, using one reused instance per state. ChangeState only records a pending state,
 * which OnUpdate applies at the start of its next call by running the old state's OnStateExit and
 * the new state's OnStateEnter. Action states read their parameters from the MonsterAction given
 * to SetAction, so SetAction must precede the matching transition. When the current state neither
 * finishes nor has a change pending, and it allows exit, the unit's AIUpdate function is called
 * with this controller.
 */
using U3DTools;
using U3DTools.TimerSystem;
using System.Collections.Generic;
using UnityEngine;

namespace ARunGame
{
    public class MonsterControl
    {
        public enum eMonsterControlState
        {
            None = -1,
            eMonsterControlState_Create = 0,
            eMonsterControlState_Idle,
            eMonsterControlState_Move,
            eMonsterControlState_Attack,
            eMonsterControlState_Summon,
            eMonsterControlState_Death,
        }

        /// <summary>
        /// Serves as the shared base for all states. Entering a state resets the TimerAbleObject
        /// run timer, and each update calls OnTimerUpdate before the state reads m_fRunTimer.
        /// OnStateUpdate returns true only after a state has set its own next state.
        /// </summary>
        private abstract class MonsterStateBase : TimerAbleObject, IState
        {
            protected MonsterControl m_cMonsterControl;

            public MonsterStateBase(MonsterControl ctrl)
            {
                m_cMonsterControl = ctrl;
            }

            public MonsterControl GetMonsterControl()
            {
                return m_cMonsterControl;
            }

            public float GetTimer()
            {
                return m_fRunTimer;
            }

            /// <summary>
            /// MonsterControl never calls CanStateEnter, and it uses CanStateExit only to decide
            /// whether the AI runs, not whether a change is allowed.
            /// </summary>
            public abstract bool CanStateEnter();
            public abstract bool CanStateExit();

            public virtual void OnStateEnter()
            {
                ResetTimer();
            }

            public virtual void OnStateExit()
            {

            }

            public virtual bool OnStateUpdate()
            {
                OnTimerUpdate();
                return false;
            }
        }

        /// <summary>
        /// Plays the Create clip with the collider disabled, then moves to Idle once the clip
        /// length has elapsed.
        /// </summary>
        private class MonsterState_Create : MonsterStateBase
        {
            /// <summary>
            /// The duration is read from the Create clip on the first entry and reused on later
            /// entries. When the unit has no Animation, it is set to 0 and Create ends on its first
            /// update.
            /// </summary>
            private float m_fDuration = 0f;

            public MonsterState_Create(MonsterControl ctrl)
                : base(ctrl)
            {
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                // Returning false keeps the AI from issuing actions during creation.
                return false;
            }

            public override bool OnStateUpdate()
            {
                base.OnStateUpdate();

                if (m_fRunTimer >= m_fDuration)
                {
                    m_cMonsterControl.m_eNextState = eMonsterControlState.eMonsterControlState_Idle;
                    return true;
                }

                return false;
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();

                m_cMonsterControl.m_cGridTargetAble.GetCollider().enabled = false;
                if (m_cMonsterControl.m_cGridTargetAble.GetAnimation())
                {
                    if (m_fDuration == 0f)
                        m_fDuration = m_cMonsterControl.m_cGridTargetAble.GetAnimation()["Create"].length;
                    m_cMonsterControl.m_cGridTargetAble.GetAnimation().Play("Create");
                }
                else
                {
                    m_fDuration = 0f;
                }
            }

            public override void OnStateExit()
            {
                base.OnStateExit();

                // The collider is re-enabled only here, so the unit cannot be hit until Create is
                // left.
                m_cMonsterControl.m_cGridTargetAble.GetCollider().enabled = true;
            }
        }

        private class MonsterState_Idle : MonsterStateBase
        {
            public MonsterState_Idle(MonsterControl ctrl)
                : base(ctrl)
            {
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                return true;
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();

                // Idle has no update logic of its own, so it lasts until the AI or another caller
                // changes the state.
                if (m_cMonsterControl.m_cGridTargetAble.GetAnimation())
                {
                    m_cMonsterControl.m_cGridTargetAble.GetAnimation().Play("Idle");
                }
            }
        }

        /// <summary>
        /// Provides the entry step shared by all actions. For example, a delay of 300 and a
        /// duration of 1000 make the action fire once the timer passes 0.3 s and end after 1.3 s.
        /// </summary>
        private abstract class MonsterState_Action : MonsterStateBase
        {
            protected string m_szAnimateName;
            protected float m_fDelay;
            protected float m_fDuration;
            /// <summary>
            /// Records whether the one-time step after the delay has run; it is reset on every
            /// entry.
            /// </summary>
            protected bool m_bStart = false;
            public MonsterState_Action(MonsterControl ctrl)
                : base(ctrl)
            {
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();

                m_bStart = false;
                m_szAnimateName = m_cMonsterControl.m_cMonsterAction.GetAnimationName();
                m_fDuration = m_cMonsterControl.m_cMonsterAction.GetDuration() * 0.001f;
                m_fDelay = m_cMonsterControl.m_cMonsterAction.GetDelay() * 0.001f;
            }
        }

        private class MonsterState_Move : MonsterState_Action
        {
            /// <summary>
            /// Works on a copy of the action's direction in units per second, so reversing it at a
            /// bound leaves the action itself unchanged.
            /// </summary>
            private Vector3 m_v3Speed;
            public MonsterState_Move(MonsterControl ctrl)
                : base(ctrl)
            {
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                return true;
            }

            /// <summary>
            /// The current action must be a MonsterAction_Move, since the as cast yields null for
            /// any other type. The unit must also have an Animation, whose clip starts at entry,
            /// during the delay.
            /// </summary>
            public override void OnStateEnter()
            {
                base.OnStateEnter();

                m_bStart = false;
                MonsterAction_Move action = m_cMonsterControl.m_cMonsterAction as MonsterAction_Move;
                m_v3Speed = action.GetDirection();
                m_cMonsterControl.m_cGridTargetAble.GetAnimation().Play(m_szAnimateName);
            }

            public override void OnStateExit()
            {
                base.OnStateExit();
                // Stops the move effect whether the move finished or was interrupted.
                if(m_cMonsterControl.m_cGridTargetAble.GetMoveEffect() != null) m_cMonsterControl.m_cGridTargetAble.GetMoveEffect().EffectStop();
            }

            public override bool OnStateUpdate()
            {
                base.OnStateUpdate();
                // Nothing moves during the delay; the first update past it starts the move effect
                // once.
                if (m_fRunTimer <= m_fDelay) return false;

                if (!m_bStart)
                {
                    m_bStart = true;
                    if(m_cMonsterControl.m_cGridTargetAble.GetMoveEffect() != null) m_cMonsterControl.m_cGridTargetAble.GetMoveEffect().EffectStart();
                }

                Vector3 v3CurrGrid = new Vector3(m_cMonsterControl.m_cGridTargetAble.x, m_cMonsterControl.m_cGridTargetAble.y, m_cMonsterControl.m_cGridTargetAble.z);
                // x is clamped to -20..20 before the step, and the x velocity flips at a bound, so
                // one frame can overshoot. For example, x 19.9 with speed 5 and a 0.05 s frame
                // gives 20.15; the next frame clamps it to 20 and the speed becomes -5.
                if (v3CurrGrid.x < -20f)
                {
                    v3CurrGrid.x = -20f;
                    m_v3Speed.x = -m_v3Speed.x;
                }
                if (v3CurrGrid.x > 20f)
                {
                    v3CurrGrid.x = 20f;
                    m_v3Speed.x = -m_v3Speed.x;
                }
                v3CurrGrid += m_v3Speed * Time.deltaTime;
                m_cMonsterControl.m_cGridTargetAble.SetGrid(v3CurrGrid.x, v3CurrGrid.y, v3CurrGrid.z);
                m_cMonsterControl.m_cGridTargetAble.GetTrans().position = m_cMonsterControl.m_cGridTargetAble.gridPos;

                // Movement repeats every frame until the timer passes delay plus duration, and
                // then Idle is chosen.
                if (m_fRunTimer <= m_fDelay + m_fDuration) return false;

                m_cMonsterControl.m_eNextState = eMonsterControlState.eMonsterControlState_Idle;
                return true;
            }
        }

        private class MonsterState_Attack : MonsterState_Action
        {
            private MonsterAction_Attack m_cAttack;

            public MonsterState_Attack(MonsterControl ctrl)
                : base(ctrl)
            {
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                return true;
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();

                // The current action must be a MonsterAction_Attack; the clip plays at entry,
                // before the delay.
                m_cAttack = m_cMonsterControl.m_cMonsterAction as MonsterAction_Attack;
                m_cMonsterControl.m_cGridTargetAble.GetAnimation().Play(m_szAnimateName);
            }

            public override void OnStateExit()
            {
                base.OnStateExit();

                m_cAttack = null;
            }

            public override bool OnStateUpdate()
            {
                base.OnStateUpdate();
                if (m_fRunTimer <= m_fDelay) return false;

                if (!m_bStart)
                {
                    m_bStart = true;

                    // Damage is the unit's attack times the coefficient in ten-thousandths,
                    // rounded: an attack of 200 with 15000 gives 300, and with 2500 gives 50.
                    uint dwAttack = (uint)Mathf.Round((m_cMonsterControl.m_cGridTargetAble.GetAttack()) * (m_cAttack.GetAttCoefficient() * 0.0001f));
                    // m_bStart is set first, so the attack fires once per entry, and the action
                    // effect plays at the same moment.
                    m_cAttack.GetMonsterAttack().FireAttack(m_cMonsterControl.m_cGridTargetAble, dwAttack);
                    m_cMonsterControl.m_cGridTargetAble.PlayActionEffect(m_cAttack.GetActionEffectID(), m_cAttack.GetActionEffectPos());
                    // 玩家受击
                }

                if (m_fRunTimer <= m_fDelay + m_fDuration) return false;

                m_cMonsterControl.m_eNextState = eMonsterControlState.eMonsterControlState_Idle;
                return true;
            }
        }

        private class MonsterState_Summon : MonsterState_Action
        {
            private MonsterAction_Summon m_cSummon;

            public MonsterState_Summon(MonsterControl ctrl)
                : base(ctrl)
            {
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                return true;
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();

                m_cSummon = m_cMonsterControl.m_cMonsterAction as MonsterAction_Summon;
            }

            public override void OnStateExit()
            {
                base.OnStateExit();

                m_cSummon = null;
            }

            public override bool OnStateUpdate()
            {
                base.OnStateUpdate();
                if (m_fRunTimer <= m_fDelay) return false;

                if (!m_bStart)
                {
                    m_bStart = true;
                    // Unlike in attack and move, the clip starts only after the delay, together
                    // with the summon.
                    m_cMonsterControl.m_cGridTargetAble.GetAnimation().Play(m_szAnimateName);
                    m_cMonsterControl.m_cGridTargetAble.singleSceneMap.ProgressSummon(m_cSummon.GetSummonSetID());
                    m_cMonsterControl.m_cGridTargetAble.PlayActionEffect(m_cSummon.GetActionEffectID(), m_cSummon.GetActionEffectPos());
                }
                if (m_fRunTimer <= m_fDelay + m_fDuration) return false;

                m_cMonsterControl.m_eNextState = eMonsterControlState.eMonsterControlState_Idle;
                return true;
            }
        }

        /// <summary>
        /// Acts as the terminal state, with no automatic way out. CanStateExit returning false
        /// keeps the AI from running, though ChangeState can still replace this state.
        /// </summary>
        private class MonsterState_Death : MonsterStateBase
        {
            public MonsterState_Death(MonsterControl ctrl)
                : base(ctrl)
            {
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                return false;
            }


            public override void OnStateEnter()
            {
                base.OnStateEnter();

                // A death summon of 0 means none; the summon starts before the collider is
                // disabled and the death presentation plays.
                if (m_cMonsterControl.m_cGridTargetAble.GetDeathSummon() != 0)
                    m_cMonsterControl.m_cGridTargetAble.singleSceneMap.ProgressSummon(m_cMonsterControl.m_cGridTargetAble.GetDeathSummon());
                m_cMonsterControl.m_cGridTargetAble.GetCollider().enabled = false;
                m_cMonsterControl.m_cGridTargetAble.OnDeathAnimate();
            }
        }

        private GridTargetAble m_cGridTargetAble;
        private eMonsterControlState m_eCurrentState;
        /// <summary>
        /// Holds the pending state; None means no change is waiting.
        /// </summary>
        private eMonsterControlState m_eNextState;

        /// <summary>
        /// Holds exactly one instance for every state except None, filled by InitState.
        /// </summary>
        private Dictionary<eMonsterControlState, MonsterStateBase> m_dicMonsterStates;

        /// <summary>
        /// Read by the next Move, Attack or Summon entry; it is never cleared after use.
        /// </summary>
        private MonsterAction m_cMonsterAction;

        /// <summary>
        /// Counts seconds since construction or the last ResetAliveTimer.
        /// </summary>
        private float m_fAliveTimer = 0f;

        public MonsterControl(GridTargetAble targetAble)
        {
            m_cGridTargetAble = targetAble;

            m_dicMonsterStates = new Dictionary<eMonsterControlState, MonsterStateBase>();
            m_eCurrentState = eMonsterControlState.None;
            m_eNextState = eMonsterControlState.None;

            InitState();
        }

        /// <summary>
        /// 初始化状态
        /// </summary>
        private void InitState()
        {
            // Add throws on a duplicate key, so each state can be registered only once.
            m_dicMonsterStates.Add(eMonsterControlState.eMonsterControlState_Create, new MonsterState_Create(this));
            m_dicMonsterStates.Add(eMonsterControlState.eMonsterControlState_Idle, new MonsterState_Idle(this));
            m_dicMonsterStates.Add(eMonsterControlState.eMonsterControlState_Move, new MonsterState_Move(this));
            m_dicMonsterStates.Add(eMonsterControlState.eMonsterControlState_Attack, new MonsterState_Attack(this));
            m_dicMonsterStates.Add(eMonsterControlState.eMonsterControlState_Summon, new MonsterState_Summon(this));
            m_dicMonsterStates.Add(eMonsterControlState.eMonsterControlState_Death, new MonsterState_Death(this));
        }

        public void ResetAliveTimer()
        {
            m_fAliveTimer = 0f;
        }

        public float GetAliveTimer()
        {
            return m_fAliveTimer;
        }

        public float GetHPPercent()
        {
            return m_cGridTargetAble.GetHPPercent();
        }

        public eMonsterControlState GetCurrentState()
        {
            return m_eCurrentState;
        }

        public void SetAction(MonsterAction action)
        {
            m_cMonsterAction = action;
        }

        public void ChangeState(eMonsterControlState state)
        {
            m_eNextState = state;
        }

        /// <summary>
        /// Before the first transition the current state is None, which has no entry, so this
        /// lookup throws KeyNotFoundException.
        /// </summary>
        public float GetStateTimer()
        {
            return m_dicMonsterStates[m_eCurrentState].GetTimer();
        }

        public void OnUpdate()
        {
            m_fAliveTimer += Time.deltaTime;

            // A pending state is applied before the update, so the new state's entry and its first
            // update run in the same call. Requesting the current state again exits it and enters
            // it afresh.
            if (m_eNextState != eMonsterControlState.None)
            {
                if(m_eCurrentState != eMonsterControlState.None)
                    m_dicMonsterStates[m_eCurrentState].OnStateExit();

                m_dicMonsterStates[m_eNextState].OnStateEnter();
                m_eCurrentState = m_eNextState;
                m_eNextState = eMonsterControlState.None;
            }

            if (m_eCurrentState == eMonsterControlState.None) return;
            // A state that chose its own next state returns true, and that change is applied on
            // the next call.
            if (m_dicMonsterStates[m_eCurrentState].OnStateUpdate()) return;
            // A change recorded during this call also skips the AI, so the AI cannot override it.
            if (m_eNextState != eMonsterControlState.None) return;

            // The AI runs every frame in Idle, Move, Attack and Summon, including while an action
            // is still running, but only when an AI table is set.
            if (m_dicMonsterStates[m_eCurrentState].CanStateExit() &&
                m_cGridTargetAble.AITable != null)
            {
                AnimateAbleHelper.instance.CallAIUpdateDelegate(m_cGridTargetAble.AITable, m_cGridTargetAble.AIUpdateFunc, this);
            }
        }
    }
}
