/*
 * Drives the player character along a map curve through a state machine of running, jumping,
 * falling, gliding, wall-running and scripted movement states, and moves the follow camera after
 * it. PlayerCharacterControl owns one instance of each registered state; ChangeState only records
 * a pending state, and OnUpdate applies it by calling the old state's OnStateExit and then the new
 * one's OnStateEnter, before running the current state's update and the input checks. Each state's
 * update fills the shared m_v3Movement vector in the frame of the curve point at the current run
 * distance, hands it to the CharControl component, then places the camera in that same frame.
 * States share the controller's private fields for fall time, wall side, weapon hand and camera
 * offsets. The constructor needs the Lua helper ready, and Init must run before OnUpdate because
 * the states use the transforms, animation and input it sets up.
 */
using ARunGame.CurveSystem;
using U3DTools;
using U3DTools.TimerSystem;
using U3DTools.SoundSystem;
using U3DTools.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ARunGame
{
    public class PlayerCharacterControl
    {
        /// <summary>
        /// None marks both "no current state" and "no pending state"; every other value is used by
        /// OnUpdate as a key into m_dicCharacterStates, which RegistStates fills.
        /// </summary>
        public enum eCharacterControlState
        {
            None = -1,

            eCharacterControlState_Run,
            eCharacterControlState_Injured,
            eCharacterControlState_Jump,
            eCharacterControlState_Fall,
            eCharacterControlState_Fly,
            eCharacterControlState_TriggerJump,
            eCharacterControlState_TouchDown,
            eCharacterControlState_WallUp,
            eCharacterControlState_WallRun,
            eCharacterControlState_WallDown,
            eCharacterControlState_ReviveFly,
            eCharacterControlState_RushRun,
            eCharacterControlState_Ring,
        }

        /// <summary>
        /// Template shared by every state: OnStateUpdate clears the movement, lets the MoveX,
        /// MoveY, MoveZ and RotateX hooks fill it, applies it with Move and then places the camera
        /// through the CameraPos and CameraRotate hooks, so subclasses change behaviour by
        /// overriding hooks rather than the update itself. InitTimer runs once, from this
        /// constructor, and OnStateEnter calls ResetTimer on each entry; the ballistic states use
        /// m_fRunTimer as t in their height formulas.
        /// </summary>
        internal abstract class PlayerCharacterStateBase : TimerAbleObject, ICharacterState
        {
            /// <summary>
            /// Camera offset in the local frame of the curve point: 4 units up and 6.51 behind the
            /// player. The boss preset sits higher and further back; the rotate presets are Euler
            /// angles in degrees applied on top of the curve rotation.
            /// </summary>
            public static readonly Vector3 CAMERA_POS = new Vector3(0, 4, -6.51f);
            public static readonly Vector3 CAMERA_BOSS_POS = new Vector3(0, 8, -10.5f);
            public static readonly Vector3 CAMERA_ROTATE = new Vector3(16.81f, 0, 0);
            public static readonly Vector3 CAMERA_BOSS_ROTATE = new Vector3(18.81f, 0, 0);
            /// <summary>
            /// Height the jump-like states keep the camera above the player, lower than the 4 units
            /// of CAMERA_POS so the camera stays close to the player in the air.
            /// </summary>
            public static readonly float CAMERA_Y_THRESHOLD = 2.1f;

            protected PlayerCharacterControl m_cPlayerCharacterControl;
            /// <summary>
            /// Lean target set from the sign of the horizontal input: -0.1, 0 or 0.1; RotateX eases
            /// m_fRotateAngle toward it.
            /// </summary>
            protected float m_fRotateTarget = 0;
            protected float m_fRotateAngle = 0;

            public PlayerCharacterStateBase(PlayerCharacterControl ctrl)
            {
                m_cPlayerCharacterControl = ctrl;
                // Called from the base constructor, so an override runs before the derived
                // constructor body and must not rely on fields that body sets.
                InitTimer();
            }

            protected abstract void InitTimer();
            public virtual void OnStateExit() { }
            public virtual void OnStateEnter()
            {
                ResetTimer();
            }

            /// <summary>
            /// Returns true when Move reports a failed move, which tells OnUpdate to skip all input
            /// checks for this frame; WallUp and WallRun also return true after requesting a state
            /// change.
            /// </summary>
            public virtual bool OnStateUpdate()
            {
                OnTimerUpdate();

                // Cleared every frame so an axis that no hook writes stays zero, which is how
                // states without vertical motion keep their height.
                m_cPlayerCharacterControl.m_v3Movement.Set(0, 0, 0);

                // Only the sign of the returned value matters here; states that return 0 from
                // MoveX keep the lean target at zero even when they still strafe.
                float xInput = MoveX();
                if (xInput < 0)
                    m_fRotateTarget = -0.1f;
                else if (xInput > 0)
                    m_fRotateTarget = 0.1f;
                else
                    m_fRotateTarget = 0.0f;

                // Order matters: RotateX must follow MoveX because it eases toward the target just
                // set, and the camera must follow Move so it tracks the position after this
                // frame's step.
                MoveY();
                MoveZ();
                RotateX();
                var result = Move();
                CameraFollow();

                return result;
            }

            /// <summary>
            /// Works in the frame of the curve point at the current distance: the player position
            /// is converted into that frame, the persistent camera offset m_v3CameraPos is eased
            /// there, and the result is converted back to world space. All Lerp factors are
            /// fractions applied per call, not per second.
            /// </summary>
            private void CameraFollow()
            {
                var camera = m_cPlayerCharacterControl.playerControl.gameManager.GetCameraTrans();
                var lookAt = m_cPlayerCharacterControl.GetCustomCurvePoint(m_cPlayerCharacterControl.GetCustomMapDistance());
                Matrix4x4 m = Matrix4x4.TRS(lookAt.position, lookAt.rotation, Vector3.one);
                // Player position relative to the curve point; x is sideways offset, y height
                // above the curve, z distance along its forward axis.
                Vector3 localTarger = m.inverse.MultiplyPoint3x4(m_cPlayerCharacterControl.Pos);

                // Outside a boss fight the per-state hooks decide the camera, so each state can
                // give it its own feel.
                if (!m_cPlayerCharacterControl.playerControl.gameManager.mapManager.GetCurrentSceneMap().GetBossState())
                {
                    CameraPosX(ref m_cPlayerCharacterControl.m_v3CameraPos, localTarger);
                    CameraPosY(ref m_cPlayerCharacterControl.m_v3CameraPos, localTarger);
                    CameraRotate(ref m_cPlayerCharacterControl.m_v3CameraAngle);

                    // While m_bStartOverride is set, StartCameraOverride's timer owns
                    // m_fCameraFollowZ and this easing is skipped.
                    if (!m_cPlayerCharacterControl.m_bStartOverride)
                        m_cPlayerCharacterControl.m_fCameraFollowZ = Mathf.Lerp(m_cPlayerCharacterControl.m_fCameraFollowZ, CAMERA_POS.z, 0.05f);
                }
                else
                {
                    // In a boss fight the camera snaps sideways to the player and eases, 5% per
                    // call, to 8 units above the player and to the boss pitch, ignoring the state
                    // hooks.
                    m_cPlayerCharacterControl.m_v3CameraPos.x = localTarger.x;
                    m_cPlayerCharacterControl.m_v3CameraPos.y = Mathf.Lerp(m_cPlayerCharacterControl.m_v3CameraPos.y, localTarger.y + CAMERA_BOSS_POS.y, 0.05f);
                    m_cPlayerCharacterControl.m_v3CameraAngle.x = Mathf.LerpAngle(m_cPlayerCharacterControl.m_v3CameraAngle.x, CAMERA_BOSS_ROTATE.x, 0.05f);
                    m_cPlayerCharacterControl.m_v3CameraAngle.y = Mathf.LerpAngle(m_cPlayerCharacterControl.m_v3CameraAngle.y, CAMERA_BOSS_ROTATE.y, 0.05f);
                    m_cPlayerCharacterControl.m_v3CameraAngle.z = Mathf.LerpAngle(m_cPlayerCharacterControl.m_v3CameraAngle.z, CAMERA_BOSS_ROTATE.z, 0.05f);

                    if (!m_cPlayerCharacterControl.m_bStartOverride)
                        m_cPlayerCharacterControl.m_fCameraFollowZ = Mathf.Lerp(m_cPlayerCharacterControl.m_fCameraFollowZ, CAMERA_BOSS_POS.z, 0.05f);
                }
                // Z is set in both modes, after m_fCameraFollowZ has been updated, so it is always
                // the player's local z plus the current follow distance.
                CameraPosZ(ref m_cPlayerCharacterControl.m_v3CameraPos, localTarger);

                Vector3 tagerWorldPos = m.MultiplyPoint3x4(m_cPlayerCharacterControl.m_v3CameraPos);

                camera.position = tagerWorldPos;
                // The angles are relative to the curve orientation, so the camera turns with the
                // track.
                camera.rotation = lookAt.rotation * Quaternion.Euler(m_cPlayerCharacterControl.m_v3CameraAngle);
            }

            /// <summary>
            /// The sideways follow offset decays 15% toward 0 per call; after a wall state has
            /// pushed it to ±1.55 this brings the camera back behind the player. Example: 1.55
            /// becomes 1.3175 on the next call.
            /// </summary>
            protected virtual void CameraPosX(ref Vector3 cameraPos, Vector3 playerPos)
            {
                m_cPlayerCharacterControl.m_fCameraFollowX = Mathf.Lerp(m_cPlayerCharacterControl.m_fCameraFollowX, CAMERA_POS.x, 0.15f);
                cameraPos.x = playerPos.x + m_cPlayerCharacterControl.m_fCameraFollowX;
            }
            protected virtual void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                // Eases 15% per call toward 4 units above the player; with a gap of 1 the camera
                // moves 0.15 this call.
                cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + CAMERA_POS.y, 0.15f);
            }

            protected virtual void CameraPosZ(ref Vector3 cameraPos, Vector3 playerPos)
            {
                cameraPos.z = playerPos.z + m_cPlayerCharacterControl.m_fCameraFollowZ;
            }

            protected virtual void CameraRotate(ref Vector3 cameraAngle)
            {
                cameraAngle.x = Mathf.LerpAngle(cameraAngle.x, CAMERA_ROTATE.x, 0.15f);
                cameraAngle.y = Mathf.LerpAngle(cameraAngle.y, 0, 0.15f);
                cameraAngle.z = Mathf.LerpAngle(cameraAngle.z, 0, 0.15f);
            }

            /// <summary>
            /// Strafe step is half the player's real speed times the frame time times the input.
            /// Example: speed 20, deltaTime 0.02 and input 1 give 0.2 units sideways. Returns the
            /// raw input, including 0.
            /// </summary>
            protected virtual float MoveX()
            {
                float xInput = m_cPlayerCharacterControl.inputManager.GetXAxis();
                // With no input, x stays at the 0 written by OnStateUpdate.
                if (xInput != 0)
                    m_cPlayerCharacterControl.m_v3Movement.x = m_cPlayerCharacterControl.playerControl.GetRealSpeed() * 0.5f * Time.deltaTime * xInput;
                return xInput;
            }
            protected virtual void MoveY() { }
            protected virtual void MoveZ()
            {
                // Forward step is the full real speed per second; this z is both the distance
                // advanced along the curve and the run distance added in Move.
                m_cPlayerCharacterControl.m_v3Movement.z = m_cPlayerCharacterControl.playerControl.GetRealSpeed() * Time.deltaTime;
            }

            /// <summary>
            /// Looks up the curve point at the distance the character will reach this frame and
            /// builds its transform, so CharControl.Move receives the step expressed in that frame.
            /// Returns true only when CharControl.Move returns false.
            /// </summary>
            protected virtual bool Move()
            {
                float curveDistance = m_cPlayerCharacterControl.GetCustomMapDistance();
                curveDistance += m_cPlayerCharacterControl.m_v3Movement.z;
                CurveControlPoint lookAt = m_cPlayerCharacterControl.GetCustomCurvePoint(curveDistance);

                // Passes a 0.1-unit box at the target curve point to ExtDebug.DrawBox in yellow.
                ExtDebug.Box b = new ExtDebug.Box(lookAt.position, Vector3.one * 0.1f, lookAt.rotation);
                ExtDebug.DrawBox(b, Color.yellow);

                Matrix4x4 m = Matrix4x4.TRS(lookAt.position, lookAt.rotation, Vector3.one);

                // RunDistance is advanced before the move and whether or not CharControl.Move
                // succeeds.
                m_cPlayerCharacterControl.RunDistance += m_cPlayerCharacterControl.m_v3Movement.z;
                if (!m_cPlayerCharacterControl.m_playerCharControl.Move(m, m_cPlayerCharacterControl.m_v3Movement))
                {
                    // Notifies the player controller, and the true result makes OnUpdate return
                    // before any input check this frame.
                    m_cPlayerCharacterControl.playerControl.OnNoZMove();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Eases the lean by 1 unit per second toward the target and clamps so it never
            /// overshoots; the yaw is the angle times 300. Example: from 0 toward 0.1 at 60 fps it
            /// takes 6 frames and ends at 30 degrees.
            /// </summary>
            protected virtual void RotateX()
            {
                if (m_fRotateAngle < m_fRotateTarget)
                {
                    m_fRotateAngle += Time.deltaTime;
                    if (m_fRotateAngle > m_fRotateTarget)
                        m_fRotateAngle = m_fRotateTarget;
                }
                else if (m_fRotateAngle > m_fRotateTarget)
                {
                    m_fRotateAngle -= Time.deltaTime;
                    if (m_fRotateAngle < m_fRotateTarget)
                        m_fRotateAngle = m_fRotateTarget;
                }
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = new Vector3(0, m_fRotateAngle * 300, 0);
            }

            /// <summary>
            /// CanStateEnter and CanStateExit are consulted only by the input checks in OnUpdate;
            /// ChangeState, including the calls from timer events, never asks them.
            /// </summary>
            public abstract bool CanStateEnter();
            public abstract bool CanStateExit();
            /// <summary>
            /// Asked by AttackCheck only after an attack click has been read.
            /// </summary>
            public virtual bool CanAttack() { return true; }
        }

        /// <summary>
        /// Default ground state: accepts entry from anywhere and lets any check leave it.
        /// </summary>
        private class CharacterControlState_Run : PlayerCharacterStateBase
        {
            public CharacterControlState_Run(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer() { }
            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_cPlayerCharacterControl.m_cAnimation.CrossFade("Run");
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                return true;
            }
        }

        /// <summary>
        /// Plays the hit animation, blocks attacks, and after 0.4 s requests Run.
        /// </summary>
        private class CharacterControlState_Injured : PlayerCharacterStateBase
        {
            public CharacterControlState_Injured(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer()
            {
                AddTimerEvent(new TimerEvent(0.4f, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Run);
                }));
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_cPlayerCharacterControl.m_cAnimation.Play("Injured");
            }

            public override bool CanAttack()
            {
                return false;
            }

            public override bool CanStateEnter()
            {
                return true;
            }

            public override bool CanStateExit()
            {
                return true;
            }
        }

        /// <summary>
        /// Short landing state entered from Fall or Fly: it locks out exits and attacks for the
        /// first 0.1 s, then either takes a buffered jump or returns to Run at 0.25 s.
        /// </summary>
        private class CharacterControlState_TouchDown : PlayerCharacterStateBase
        {
            /// <summary>
            /// Reset on entry and set by the 0.1 s timer event; it gates both CanStateExit and
            /// CanAttack.
            /// </summary>
            bool m_bCanExit = false;
            public CharacterControlState_TouchDown(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer()
            {
                // At 0.1 s exits unlock; a jump clicked during the locked window has set
                // m_bAutoJump in CheckJump, and it is carried out now.
                AddTimerEvent(new TimerEvent(0.1f, () =>
                {
                    m_bCanExit = true;

                    if (m_cPlayerCharacterControl.m_bAutoJump)
                        m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Jump);
                }));

                // If nothing else has changed the state by 0.25 s, the landing ends in Run.
                AddTimerEvent(new TimerEvent(0.25f, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Run);
                }));
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();
                // Cleared on entry because this one instance is reused for every landing.
                m_bCanExit = false;
                m_cPlayerCharacterControl.m_cAnimation.Play("TouchDown");
                // A jump click before entry must not carry over into this landing.
                m_cPlayerCharacterControl.m_bAutoJump = false;
            }

            /// <summary>
            /// Clearing again on exit keeps a request from this landing from applying to a later
            /// one.
            /// </summary>
            public override void OnStateExit()
            {
                base.OnStateExit();
                m_cPlayerCharacterControl.m_bAutoJump = false;
            }

            /// <summary>
            /// Only a fall or a glide can end in a landing; GroundCheck asks this when the
            /// character is grounded.
            /// </summary>
            public override bool CanStateEnter()
            {
                switch (m_cPlayerCharacterControl.m_eCurrentState)
                {
                    case eCharacterControlState.eCharacterControlState_Fall:
                    case eCharacterControlState.eCharacterControlState_Fly:
                        return true;
                }
                return false;
            }

            public override bool CanStateExit()
            {
                return m_bCanExit;
            }

            /// <summary>
            /// Attacks are locked for the same first 0.1 s as exits.
            /// </summary>
            public override bool CanAttack()
            {
                return m_bCanExit;
            }
        }

        /// <summary>
        /// Base for states that follow a height curve: it records the height above the curve at
        /// entry, and subclasses compute a target height from it and m_fRunTimer.
        /// </summary>
        private abstract class CharacterControlState_RecordHeight : PlayerCharacterStateBase
        {
            protected float m_fBaseHeight { get; private set; }
            public CharacterControlState_RecordHeight(PlayerCharacterControl ctrl) : base(ctrl) { }

            /// <summary>
            /// base.OnStateEnter resets the timer first, so the recorded height and t = 0 match.
            /// </summary>
            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_fBaseHeight = GetRelativeY();
            }

            /// <summary>
            /// Height relative to the curve point at the current distance, not world y, so slopes
            /// and turns in the curve do not change it.
            /// </summary>
            protected float GetRelativeY()
            {
                CurveControlPoint lookAt = m_cPlayerCharacterControl.GetCustomCurvePoint(m_cPlayerCharacterControl.GetCustomMapDistance());
                Matrix4x4 m = Matrix4x4.TRS(lookAt.position, lookAt.rotation, Vector3.one);
                Vector3 localTarger = m.inverse.MultiplyPoint3x4(m_cPlayerCharacterControl.Pos);
                return localTarger.y;
            }
        }
        // 本身跳跃
        private class CharacterControlState_Jump : CharacterControlState_RecordHeight
        {
            /// <summary>
            /// With JumpSpeed 12 and G_Jump 30 the vertical speed 12 - 30t reaches zero at t = 0.4,
            /// the same as FlyDelay, at a height of 12*0.4 - 15*0.16 = 2.4 above the start; Fall
            /// then starts from rest.
            /// </summary>
            protected const float G_Jump = 30f;
            protected const float JumpSpeed = 12f;
            protected const float FlyDelay = 0.4f;

            public CharacterControlState_Jump(PlayerCharacterControl ctrl) : base(ctrl) { }
            /// <summary>
            /// After FlyDelay seconds the jump hands over to Fall, which keeps the jump animation
            /// because Fall only crossfades when not coming from Jump.
            /// </summary>
            protected override void InitTimer()
            {
                AddTimerEvent(new TimerEvent(FlyDelay, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                }));
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();
                // Random.Range with int arguments excludes the upper bound, so this picks one of
                // Jump_01 to Jump_04.
                int no = UnityEngine.Random.Range(1, 5);
                m_cPlayerCharacterControl.m_cAnimation.Play(string.Format("Jump_{0}", no.ToString("00")));
            }

            /// <summary>
            /// Sideways movement still comes from base.MoveX; returning 0 only clears the lean
            /// target.
            /// </summary>
            protected override float MoveX()
            {
                base.MoveX();
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            /// <summary>
            /// The step is the target height minus the current height, so the character is pulled
            /// back onto the curve even if the last move was cut short.
            /// </summary>
            protected override void MoveY()
            {
                //最终高度，当前相对位置的高度
                float height = GetRelativeY();
                // Example: at t = 0.2 the target is base + 2.4 - 0.6 = base + 1.8.
                float fNowJumpHeight = m_fBaseHeight + JumpSpeed * m_fRunTimer - 0.5f * G_Jump * m_fRunTimer * m_fRunTimer;

                m_cPlayerCharacterControl.m_v3Movement.y = fNowJumpHeight - height;
            }

            /// <summary>
            /// Jumps can start only from the grounded states Run, Injured and TouchDown.
            /// </summary>
            public override bool CanStateEnter()
            {
                switch (m_cPlayerCharacterControl.m_eCurrentState)
                {
                    case eCharacterControlState.eCharacterControlState_Run:
                    case eCharacterControlState.eCharacterControlState_Injured:
                    case eCharacterControlState.eCharacterControlState_TouchDown:
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Input checks cannot end the jump; only its FlyDelay timer or an outside ChangeState
            /// does.
            /// </summary>
            public override bool CanStateExit()
            {
                return false;
            }

            public override bool CanAttack()
            {
                return false;
            }

            /// <summary>
            /// The camera follows only upward: it moves halfway to 2.1 above the player once the
            /// gap has shrunk to 2.1 or less. Example: starting 4 above, it holds still until the
            /// player has risen 1.9 units.
            /// </summary>
            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                if (cameraPos.y - playerPos.y <= CAMERA_Y_THRESHOLD) 
                {
                    cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + CAMERA_Y_THRESHOLD, 0.5f);
                }
            }
        }

        /// <summary>
        /// Free fall from the height recorded at entry, accelerating at G with no initial vertical
        /// speed.
        /// </summary>
        private class CharacterControlState_Fall : CharacterControlState_RecordHeight
        {
            private const float G = 30f;
            public CharacterControlState_Fall(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer() { }
            /// <summary>
            /// At this point m_eCurrentState still holds the previous state, because OnUpdate sets
            /// it only after OnStateEnter returns.
            /// </summary>
            public override void OnStateEnter()
            {
                base.OnStateEnter();

                // Coming from Jump the jump animation keeps playing instead of blending into Fall.
                if (m_cPlayerCharacterControl.m_eCurrentState != eCharacterControlState.eCharacterControlState_Jump)
                    m_cPlayerCharacterControl.m_cAnimation.CrossFade("Fall");

                // The glide timer restarts only when the fall begins from these states; coming
                // from Fly, WallUp, WallRun, RushRun or Ring it keeps counting, so Fly's slow
                // phase is shorter after repeated glides.
                switch (m_cPlayerCharacterControl.m_eCurrentState)
                {
                    case eCharacterControlState.eCharacterControlState_Run:
                    case eCharacterControlState.eCharacterControlState_Injured:
                    case eCharacterControlState.eCharacterControlState_Jump:
                    case eCharacterControlState.eCharacterControlState_TriggerJump:
                    case eCharacterControlState.eCharacterControlState_TouchDown:
                    case eCharacterControlState.eCharacterControlState_WallDown:
                    case eCharacterControlState.eCharacterControlState_ReviveFly:
                        m_cPlayerCharacterControl.m_fFallTimer = 0;
                        break;
                }
            }

            protected override float MoveX()
            {
                base.MoveX();
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            /// <summary>
            /// Example: after 0.5 s the target is 0.5*30*0.25 = 3.75 below the recorded height.
            /// </summary>
            protected override void MoveY()
            {
                //最终高度，当前相对位置的高度
                float height = GetRelativeY();
                float fNowJumpHeight = m_fBaseHeight - 0.5f * G * m_fRunTimer * m_fRunTimer;

                m_cPlayerCharacterControl.m_v3Movement.y = fNowJumpHeight - height;
            }

            /// <summary>
            /// GroundCheck enters Fall only from Run, Injured or TouchDown; the timer-driven
            /// transitions from jumps and wall states reach it without this test.
            /// </summary>
            public override bool CanStateEnter()
            {
                switch (m_cPlayerCharacterControl.m_eCurrentState)
                {
                    case eCharacterControlState.eCharacterControlState_Run:
                    case eCharacterControlState.eCharacterControlState_Injured:
                    case eCharacterControlState.eCharacterControlState_TouchDown:
                        return true;
                }
                return false;
            }

            public override bool CanStateExit()
            {
                return true;
            }

            /// <summary>
            /// Eases 5% per call toward 2.1 above the player, lagging behind as the fall speeds up.
            /// </summary>
            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + CAMERA_Y_THRESHOLD, 0.05f);
            }
        }

        /// <summary>
        /// Glide while jump is held: a slow sink that speeds up once m_fFallTimer passes Delay,
        /// with side-lean animations driven by the horizontal input.
        /// </summary>
        private class CharacterControlState_Fly : PlayerCharacterStateBase
        {
            /// <summary>
            /// Sink speed in units per second during the first Delay seconds of m_fFallTimer; FlyG
            /// then adds speed linearly.
            /// </summary>
            private const float FlySpeed = 0.6f;
            private const float FlyG = 10;
            private const float Delay = 1.5f;
            /// <summary>
            /// Rate in units per second at which m_fNow eases toward the input; four times faster
            /// when the input reverses.
            /// </summary>
            private const float AnimateSpeed = 1.5f;

            /// <summary>
            /// m_fTarget is this frame's input; m_fNow is the eased value that drives Fly_L and
            /// Fly_R.
            /// </summary>
            private float m_fTarget;
            private float m_fNow;

            public CharacterControlState_Fly(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer() { }
            /// <summary>
            /// m_fNow restarts at 0 so every glide begins with the side animations neutral.
            /// </summary>
            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_cPlayerCharacterControl.m_cAnimation.CrossFade("Fly", 0.1f);
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StartFlyEffect();
                m_cPlayerCharacterControl.ActiveFlySideAnimate();
                m_fNow = 0;
            }
            public override bool OnStateUpdate()
            {
                // Runs before the base update so the effect animation uses the timer value from
                // the previous frame.
                m_cPlayerCharacterControl.playerControl.CharacterEffect.FlyLoopAnimation(m_fRunTimer);
                return base.OnStateUpdate();
            }

            /// <summary>
            /// Disabling the additive side animations prevents them from staying mixed into later
            /// states.
            /// </summary>
            public override void OnStateExit()
            {
                base.OnStateExit();
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StopFlyEffect();
                m_cPlayerCharacterControl.m_cAnimation["Fly_L"].enabled = false;
                m_cPlayerCharacterControl.m_cAnimation["Fly_R"].enabled = false;
            }
            /// <summary>
            /// Fly_L is driven by -m_fNow and Fly_R by m_fNow, so one side plays forward while the
            /// other is at a negative normalized time. Both are set before the ease, so they lag
            /// input by a frame.
            /// </summary>
            protected override float MoveX()
            {
                m_fTarget = base.MoveX();

                m_cPlayerCharacterControl.m_cAnimation["Fly_L"].normalizedTime = -m_fNow;
                m_cPlayerCharacterControl.m_cAnimation["Fly_R"].normalizedTime = m_fNow;

                float fSpeed;
                // Same sign or zero means easing in or out at the normal rate; opposite signs mean
                // the input reversed, and the faster rate swings across quickly. Example: m_fNow
                // 0.5 with input -1 uses 6 per second, a 0.1 step at deltaTime 1/60.
                if (m_fTarget * m_fNow >= 0)
                {
                    fSpeed = AnimateSpeed;
                }
                else
                {
                    fSpeed = AnimateSpeed * 4;
                }

                if (m_fTarget > m_fNow)
                {
                    m_fNow += fSpeed * Time.deltaTime;
                    if (m_fNow > m_fTarget) m_fNow = m_fTarget;
                }
                else if (m_fTarget < m_fNow)
                {
                    m_fNow -= fSpeed * Time.deltaTime;
                    if (m_fNow < m_fTarget) m_fNow = m_fTarget;
                }

                // Sideways movement from base.MoveX is kept; the 0 only keeps the lean target
                // neutral.
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }
            /// <summary>
            /// m_fFallTimer counts frames where OnUpdate reaches its end, so it grows while
            /// gliding. Example: at 2.0 the speed is -0.6 - 10*(2.0 - 1.5) = -5.6 units per second.
            /// </summary>
            protected override void MoveY()
            {
                if (m_cPlayerCharacterControl.m_fFallTimer <= Delay)
                    m_cPlayerCharacterControl.m_v3Movement.y = -FlySpeed * Time.deltaTime;
                else
                    m_cPlayerCharacterControl.m_v3Movement.y = (-FlySpeed - FlyG * (m_cPlayerCharacterControl.m_fFallTimer - Delay)) * Time.deltaTime;
            }
            /// <summary>
            /// Reachable only from Fall or ReviveFly; while already in Fly this returns false, so
            /// FlyCheck keeps the glide going as long as jump is held.
            /// </summary>
            public override bool CanStateEnter()
            {
                switch (m_cPlayerCharacterControl.m_eCurrentState)
                {
                    case eCharacterControlState.eCharacterControlState_Fall:
                    case eCharacterControlState.eCharacterControlState_ReviveFly:
                        return true;
                }
                return false;
            }

            public override bool CanStateExit()
            {
                return true;
            }

            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                // Eases only 1% per call toward 4 units above the player, keeping the camera
                // nearly still while gliding.
                cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + CAMERA_POS.y, 0.01f);
            }
        }

        /// <summary>
        /// Launch from a trigger: a higher jump than Jump, entered only through ChangeState and not
        /// interruptible by input, which hands over to Fall after 0.6 s.
        /// </summary>
        private class CharacterControlState_TriggerJump : CharacterControlState_RecordHeight
        {
            private const float G = 30;
            /// <summary>
            /// With JumpSpeed 18 and G 30 the apex is at t = 0.6, the same as the timer, at 18*0.6
            /// - 15*0.36 = 5.4 above the start.
            /// </summary>
            private const float JumpSpeed = 18;
            public CharacterControlState_TriggerJump(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer()
            {
                AddTimerEvent(new TimerEvent(0.6f, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                }));
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_cPlayerCharacterControl.m_cAnimation.Play("TriggerJump");
                SoundManager.instance.PlaySound(90303);

                m_cPlayerCharacterControl.playerControl.CharacterEffect.StartTriggerJumpEffect();
            }
            public override void OnStateExit()
            {
                base.OnStateExit();
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StopTriggerJumpEffect();
            }
            protected override float MoveX()
            {
                base.MoveX();
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            protected override void MoveY()
            {
                //最终高度，当前相对位置的高度
                float height = GetRelativeY();
                float fNowJumpHeight = m_fBaseHeight + JumpSpeed * m_fRunTimer - 0.5f * G * m_fRunTimer * m_fRunTimer;

                m_cPlayerCharacterControl.m_v3Movement.y = fNowJumpHeight - height;
            }

            /// <summary>
            /// No input check in this class consults this; the state is entered through
            /// ChangeState.
            /// </summary>
            public override bool CanStateEnter()
            {
                return true;
            }

            /// <summary>
            /// Input checks cannot end the launch early; only the 0.6 s timer does.
            /// </summary>
            public override bool CanStateExit()
            {
                return false;
            }

            /// <summary>
            /// Unlike Jump, attacking is allowed during the launch.
            /// </summary>
            public override bool CanAttack()
            {
                return true;
            }

            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                if (cameraPos.y - playerPos.y <= CAMERA_Y_THRESHOLD) 
                {
                    cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + CAMERA_Y_THRESHOLD, 0.5f);
                }
            }
        }

        /// <summary>
        /// Revive hover: holds height and moves forward for 3 s, then falls, unless jump switches
        /// it to Fly or an attack switches it to Fall first.
        /// </summary>
        private class CharacterControlState_ReviveFly : PlayerCharacterStateBase
        {
            public CharacterControlState_ReviveFly(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer()
            {
                AddTimerEvent(new TimerEvent(3, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                }));
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();

                m_cPlayerCharacterControl.m_cAnimation.Play("Fly");
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StartFlyEffect();
                m_cPlayerCharacterControl.ActiveFlySideAnimate();

                // The camera is snapped to the preset offset from the curve point at the current
                // distance so the revive does not begin with a camera sweep.
                CurveControlPoint lookAt = m_cPlayerCharacterControl.GetCustomCurvePoint(m_cPlayerCharacterControl.GetCustomMapDistance());
                Matrix4x4 m = Matrix4x4.TRS(lookAt.position, lookAt.rotation, Vector3.one);

                if (m_cPlayerCharacterControl.playerControl.gameManager.mapManager.GetCurrentSceneMap().GetBossState())
                {
                    m_cPlayerCharacterControl.playerControl.gameManager.GetCameraTrans().position = m.MultiplyPoint3x4(CAMERA_BOSS_POS);
                    m_cPlayerCharacterControl.playerControl.gameManager.GetCameraTrans().rotation = lookAt.rotation * Quaternion.Euler(CAMERA_BOSS_ROTATE);
                }
                else
                {
                    m_cPlayerCharacterControl.playerControl.gameManager.GetCameraTrans().position = m.MultiplyPoint3x4(CAMERA_POS);
                    m_cPlayerCharacterControl.playerControl.gameManager.GetCameraTrans().rotation = lookAt.rotation * Quaternion.Euler(CAMERA_ROTATE);
                }
            }

            /// <summary>
            /// Same effect call as Fly, made before the movement update.
            /// </summary>
            public override bool OnStateUpdate()
            {
                m_cPlayerCharacterControl.playerControl.CharacterEffect.FlyLoopAnimation(m_fRunTimer);
                return base.OnStateUpdate();
            }

            public override void OnStateExit()
            {
                base.OnStateExit();
                // m_eNextState still holds the upcoming state during exit, because OnUpdate clears
                // it only after OnStateEnter. Going to Fly restarts the glide timer; going to Fall
                // stops the fly effect, which Fly would start again anyway.
                if (m_cPlayerCharacterControl.m_eNextState == eCharacterControlState.eCharacterControlState_Fly)
                    m_cPlayerCharacterControl.m_fFallTimer = 0;
                else if (m_cPlayerCharacterControl.m_eNextState == eCharacterControlState.eCharacterControlState_Fall)
                    m_cPlayerCharacterControl.playerControl.CharacterEffect.StopFlyEffect();

                // Both side animations are turned off whatever comes next; Fly's OnStateEnter
                // turns them on again.
                m_cPlayerCharacterControl.m_cAnimation["Fly_L"].enabled = false;
                m_cPlayerCharacterControl.m_cAnimation["Fly_R"].enabled = false;
            }
            protected override float MoveX()
            {
                // Unlike Fly, the side animations follow the raw input with no easing.
                float fX = base.MoveX();
                m_cPlayerCharacterControl.m_cAnimation["Fly_L"].normalizedTime = -fX;
                m_cPlayerCharacterControl.m_cAnimation["Fly_R"].normalizedTime = fX;

                return 0;
            }

            /// <summary>
            /// No vertical movement, so the character holds its height above the curve for the
            /// whole hover.
            /// </summary>
            protected override void MoveY() { }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            /// <summary>
            /// Entered only through ChangeState.
            /// </summary>
            public override bool CanStateEnter()
            {
                return false;
            }

            public override bool CanStateExit()
            {
                return true;
            }

            /// <summary>
            /// AttackCheck asks this only after an attack click, so pressing attack ends the hover
            /// by requesting Fall and still lets the attack go ahead.
            /// </summary>
            public override bool CanAttack()
            {
                m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                return true;
            }

            /// <summary>
            /// The camera is pinned exactly 2.1 above the player with no easing.
            /// </summary>
            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                cameraPos.y = playerPos.y + CAMERA_Y_THRESHOLD;
            }
        }

        /// <summary>
        /// Timed dash along the curve at a fixed speed with no strafing, entered and left only
        /// through ChangeState or its timer; speed and duration come from Lua.
        /// </summary>
        private class CharacterControlState_RushRun : PlayerCharacterStateBase
        {
            float RushTime;
            /// <summary>
            /// Read once in the constructor, which RegistStates runs while PlayerCharacterControl
            /// is constructed, so a later change of the Lua value does not affect this instance.
            /// </summary>
            uint RushSpeed;

            public CharacterControlState_RushRun(PlayerCharacterControl ctrl) : base(ctrl) 
            {
                // The Lua result is converted to an unsigned integer, so a fractional speed loses
                // its fraction and a negative one causes Convert to throw.
                RushSpeed = Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetRushRunSpeed"));
            }

            /// <summary>
            /// Both false so GroundCheck, WallCheck and FlyCheck cannot interrupt the dash.
            /// </summary>
            public override bool CanStateEnter()
            {
                return false;
            }

            public override bool CanStateExit()
            {
                return false;
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StartRushEffect();
                // Starts Run only if it is not already playing, so a dash from Run does not
                // restart the cycle.
                if (!m_cPlayerCharacterControl.m_cAnimation.IsPlaying("Run"))
                    m_cPlayerCharacterControl.m_cAnimation.Play("Run");
            }

            public override void OnStateExit()
            {
                base.OnStateExit();
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StopRushEffect();
            }

            /// <summary>
            /// Uses RushSpeed instead of the player's real speed; RunDistance advances by the same
            /// amount in Move.
            /// </summary>
            protected override void MoveZ()
            {
                m_cPlayerCharacterControl.m_v3Movement.z = RushSpeed * Time.deltaTime;
            }

            protected override float MoveX()
            {
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            /// <summary>
            /// Runs from the base constructor, before this class's constructor body; the Lua value
            /// is scaled by 0.001, so 2000 gives a 2 s dash.
            /// </summary>
            protected override void InitTimer()
            {
                RushTime = Convert.ToSingle(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetRushRunTime")) * 0.001f;
                AddTimerEvent(new TimerEvent(RushTime, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Run);
                }));
            }

            public override bool CanAttack()
            {
                return false;
            }
        }

        /// <summary>
        /// Short forward burst with a small hop: fixed forward speed, no strafing, and Fall after
        /// 0.35 s; entered only through ChangeState.
        /// </summary>
        private class CharacterControlState_Ring : CharacterControlState_RecordHeight
        {
            /// <summary>
            /// 30 units per second forward, independent of the player's real speed.
            /// </summary>
            const float RunSpeed = 30;
            private const float G = 20;
            /// <summary>
            /// With JumpSpeed 7 and G 20 the apex is at t = 0.35, the same as the timer, at 7*0.35
            /// - 10*0.1225 = 1.225 above the start.
            /// </summary>
            private const float JumpSpeed = 7;
            public CharacterControlState_Ring(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer()
            {
                AddTimerEvent(new TimerEvent(0.35f, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                }));
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_cPlayerCharacterControl.m_cAnimation.CrossFade("Fly", 0.1f);
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StartRingScreenEffect();
            }

            public override void OnStateExit()
            {
                base.OnStateExit();
                // Resets the glide timer so a following Fall, which keeps the timer when coming
                // from Ring, begins the slow sink fresh.
                m_cPlayerCharacterControl.m_fFallTimer = 0;
            }

            protected override void MoveZ()
            {
                m_cPlayerCharacterControl.m_v3Movement.z = RunSpeed * Time.deltaTime;
            }

            protected override float MoveX()
            {
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            /// <summary>
            /// Same height-tracking scheme as Jump, using this state's JumpSpeed and G.
            /// </summary>
            protected override void MoveY()
            {
                //最终高度，当前相对位置的高度
                float height = GetRelativeY();
                float fNowJumpHeight = m_fBaseHeight + JumpSpeed * m_fRunTimer - 0.5f * G * m_fRunTimer * m_fRunTimer;

                m_cPlayerCharacterControl.m_v3Movement.y = fNowJumpHeight - height;
            }

            /// <summary>
            /// CanStateEnter and CanStateExit are both false, so input checks neither start nor end
            /// it.
            /// </summary>
            public override bool CanStateEnter()
            {
                return false;
            }

            public override bool CanStateExit()
            {
                return false;
            }

            public override bool CanAttack()
            {
                return true;
            }

            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                // Eases 15% per call toward 2.1 above the player.
                cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + CAMERA_Y_THRESHOLD, 0.15f);
            }
        }

        /// <summary>
        /// Shared camera and wall-contact logic for WallUp and WallRun; the side comes from
        /// m_eWallState, which WallUp's CanStateEnter sets.
        /// </summary>
        private abstract class CharacterControlState_WallBase : CharacterControlState_RecordHeight
        {
            /// <summary>
            /// Camera angles that tilt the view toward the wall; the two presets differ only in the
            /// sign of the yaw.
            /// </summary>
            private static readonly Vector3 LEFT_CAMERA_ROTATE = new Vector3(18.16f, 0.4f, 2.32f);
            private static readonly Vector3 RIGHT_CAMERA_ROTATE = new Vector3(18.16f, -0.4f, 2.32f);
            /// <summary>
            /// Sideways camera offset while on a wall: +1.55 for a left wall and -1.55 for a right
            /// wall.
            /// </summary>
            public static readonly float CAMERA_POS_X = 1.55f;

            public CharacterControlState_WallBase(PlayerCharacterControl ctrl) : base(ctrl)
            {
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();
            }

            /// <summary>
            /// Box-casts the collider shape sideways toward the wall from the player's position and
            /// rotation, over skinWidth + 0.1, against all layers and ignoring triggers. Returns
            /// true only when a hit tagged Wall lies within 0.01 of skinWidth, meaning the
            /// character is in contact with the wall and not merely near it.
            /// </summary>
            protected bool CheckWallState()
            {
                Vector3 dir;
                float dis = m_cPlayerCharacterControl.m_playerCharControl.skinWidth;
                Quaternion rot = m_cPlayerCharacterControl.m_transSelf.rotation;
                Matrix4x4 m = Matrix4x4.TRS(m_cPlayerCharacterControl.Pos, rot, Vector3.one);

                if (m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left)
                    dir = m.MultiplyVector(Vector3.left);
                else
                    dir = m.MultiplyVector(Vector3.right);

                // The collider centre is local, so it is moved into world space with the same
                // player matrix; the half extents use the collider size unscaled.
                Vector3 center = m.MultiplyPoint3x4(m_cPlayerCharacterControl.m_playerCharControl.GetCollider().center);
                Vector3 halfSize = m_cPlayerCharacterControl.m_playerCharControl.GetCollider().size * 0.5f;

                RaycastHit[] results = Physics.BoxCastAll(center, halfSize, dir, rot, dis + 0.1f, -1, QueryTriggerInteraction.Ignore);
                for (int i = 0; i < results.Length; ++i)
                {
                    if (results[i].transform.CompareTag("Wall"))
                    {
                        // Example: with skinWidth 0.08 a wall hit at 0.085 counts, one at 0.1 does
                        // not.
                        if (Mathf.Abs(results[i].distance - dis) <= 0.01f)
                            return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Eases 5% per call toward the tilt preset for the current wall side.
            /// </summary>
            protected override void CameraRotate(ref Vector3 cameraAngle)
            {
                if (m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left)
                {
                    cameraAngle.x = Mathf.LerpAngle(cameraAngle.x, LEFT_CAMERA_ROTATE.x, 0.05f);
                    cameraAngle.y = Mathf.LerpAngle(cameraAngle.y, LEFT_CAMERA_ROTATE.y, 0.05f);
                    cameraAngle.z = Mathf.LerpAngle(cameraAngle.z, LEFT_CAMERA_ROTATE.z, 0.05f);
                }
                else
                {
                    cameraAngle.x = Mathf.LerpAngle(cameraAngle.x, RIGHT_CAMERA_ROTATE.x, 0.05f);
                    cameraAngle.y = Mathf.LerpAngle(cameraAngle.y, RIGHT_CAMERA_ROTATE.y, 0.05f);
                    cameraAngle.z = Mathf.LerpAngle(cameraAngle.z, RIGHT_CAMERA_ROTATE.z, 0.05f);
                }
            }

            /// <summary>
            /// Eases the sideways offset 15% per call toward ±1.55 for the current wall side; the
            /// base CameraPosX brings it back to 0 after the wall states.
            /// </summary>
            protected override void CameraPosX(ref Vector3 cameraPos, Vector3 playerPos)
            {
                if (m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left)
                    m_cPlayerCharacterControl.m_fCameraFollowX = Mathf.Lerp(m_cPlayerCharacterControl.m_fCameraFollowX, CAMERA_POS_X, 0.15f);
                else
                    m_cPlayerCharacterControl.m_fCameraFollowX = Mathf.Lerp(m_cPlayerCharacterControl.m_fCameraFollowX, -CAMERA_POS_X, 0.15f);
                cameraPos.x = playerPos.x + m_cPlayerCharacterControl.m_fCameraFollowX;
            }

            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                // Eases 35% per call toward 2.7 above the player, following height changes on the
                // wall closely.
                cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + 2.7f, 0.35f);
            }
        }

        /// <summary>
        /// Jump onto a wall from a fall or glide: rises on the same curve as Jump while pushing
        /// sideways toward the wall, and becomes WallRun as soon as CheckWallState finds contact.
        /// There is no timer, so without contact it stays in this state.
        /// </summary>
        private class CharacterControlState_WallUp : CharacterControlState_WallBase
        {
            protected const float G_Jump = 30f;
            protected const float JumpSpeed = 12f;

            /// <summary>
            /// Wall height reported by the scene map during the most recent successful
            /// CanStateEnter, read on entry.
            /// </summary>
            float m_fWallHeight;
            public CharacterControlState_WallUp(PlayerCharacterControl ctrl):base(ctrl)
            {
            }
            protected override void InitTimer()
            {
            }
            public override void OnStateEnter()
            {
                base.OnStateEnter();
                // The run height on the wall is 3 above the height the map reported; WallRun eases
                // toward it.
                m_cPlayerCharacterControl.m_fWallBaseHeight = m_fWallHeight + 3;

                m_cPlayerCharacterControl.m_cAnimation.Play(m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left ? "WallUp_L" : "WallUp_R");
                // Clears both wall flags on the player controller once the climb starts.
                m_cPlayerCharacterControl.playerControl.SetWallFlag(false, false);

                // The weapon is shown in the hand away from the wall: right for a left wall, left
                // for a right wall.
                if (m_cPlayerCharacterControl.playerControl.CheckCanAttack())
                    m_cPlayerCharacterControl.ResetWeaponPos(m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left ? eEquipDefaultHand.eEquipDefaultHand_Right : eEquipDefaultHand.eEquipDefaultHand_Left);
            }

            /// <summary>
            /// Pushes toward the wall at half the real speed: negative x for a left wall, positive
            /// for a right wall.
            /// </summary>
            protected override float MoveX()
            {
                if (m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left)
                    m_cPlayerCharacterControl.m_v3Movement.x = -m_cPlayerCharacterControl.playerControl.GetRealSpeed() * 0.5f * Time.deltaTime;
                else
                    m_cPlayerCharacterControl.m_v3Movement.x = m_cPlayerCharacterControl.playerControl.GetRealSpeed() * 0.5f * Time.deltaTime;
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            /// <summary>
            /// Same ballistic rise as Jump: 12 up at t = 0 with gravity 30.
            /// </summary>
            protected override void MoveY()
            {
                //最终高度，当前相对位置的高度
                float height = GetRelativeY();
                float fNowJumpHeight = m_fBaseHeight + JumpSpeed * m_fRunTimer - 0.5f * G_Jump * m_fRunTimer * m_fRunTimer;

                m_cPlayerCharacterControl.m_v3Movement.y = fNowJumpHeight - height;
            }

            /// <summary>
            /// Contact is checked only after the move has succeeded, so the transition follows the
            /// step that reached the wall.
            /// </summary>
            public override bool OnStateUpdate()
            {
                if (base.OnStateUpdate())
                    return true;
                else if (CheckWallState())
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_WallRun);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Has side effects: when the current state is Fall or Fly it writes m_eWallState,
            /// updates the player's wall flag and stores the wall height, even if no jump click
            /// follows.
            /// </summary>
            public override bool CanStateEnter()
            {
                if (!CheckCurrentState())
                    return false;

                CurveControlPoint lookAt = m_cPlayerCharacterControl.GetCustomCurvePoint(m_cPlayerCharacterControl.GetCustomMapDistance());
                Matrix4x4 worldM = Matrix4x4.TRS(lookAt.position, lookAt.rotation, Vector3.one);
                Vector3 localTarger = worldM.inverse.MultiplyPoint3x4(m_cPlayerCharacterControl.Pos);

                float fWallHeight;

                // The scene map is asked with the sideways offset, the run distance, half the real
                // speed and the full real speed; it returns the side of a wall that can be used,
                // or None.
                m_cPlayerCharacterControl.m_eWallState = m_cPlayerCharacterControl.playerControl.gameManager.mapManager.GetCurrentSceneMap().CheckOnWall(localTarger.x, m_cPlayerCharacterControl.RunDistance, m_cPlayerCharacterControl.playerControl.GetRealSpeed() * 0.5f, m_cPlayerCharacterControl.playerControl.GetRealSpeed(), out fWallHeight);
                m_cPlayerCharacterControl.playerControl.SetWallFlag(m_cPlayerCharacterControl.m_eWallState != eWallState.eWallState_None, false);
                if (m_cPlayerCharacterControl.m_eWallState != eWallState.eWallState_None)
                {
                    m_fWallHeight = fWallHeight;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Only falls and glides can lead onto a wall; this test runs first so the map query
            /// happens only in those states.
            /// </summary>
            private bool CheckCurrentState()
            {
                switch (m_cPlayerCharacterControl.m_eCurrentState)
                {
                    case eCharacterControlState.eCharacterControlState_Fall:
                    case eCharacterControlState.eCharacterControlState_Fly:
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Input checks cannot interrupt the climb; only a contact or an outside ChangeState
            /// ends it.
            /// </summary>
            public override bool CanStateExit()
            {
                return false;
            }

            public override bool CanAttack()
            {
                return false;
            }
        }

        /// <summary>
        /// Runs along the wall at the height set by WallUp, awarding score for distance covered,
        /// and drops into WallDown when contact is lost.
        /// </summary>
        private class CharacterControlState_WallRun : CharacterControlState_WallBase
        {
            /// <summary>
            /// Vertical ease speed toward the wall run height, in units per second.
            /// </summary>
            private const float WallYSpeed = 1;
            /// <summary>
            /// Run distance already scored; updated each time a non-zero gain is reported.
            /// </summary>
            private uint m_dwStartDistance = 0;
            public CharacterControlState_WallRun(PlayerCharacterControl ctrl) : base(ctrl) { }
            protected override void InitTimer()
            {
            }
            public override void OnStateEnter()
            {
                base.OnStateEnter();
                m_cPlayerCharacterControl.m_cAnimation.CrossFade(m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left ? "WallRun_L" : "WallRun_R");
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StartWallEffect(m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left);

                // Scoring starts from the distance at entry, so only distance covered on the wall
                // is counted.
                m_dwStartDistance = m_cPlayerCharacterControl.playerControl.GetRunDistance();
            }
            public override void OnStateExit()
            {
                base.OnStateExit();
                m_cPlayerCharacterControl.playerControl.CharacterEffect.StopWallEffect();
            }

            /// <summary>
            /// Scores the distance gained since the last report, then checks contact; losing the
            /// wall requests WallDown and returns true so OnUpdate skips its checks this frame.
            /// </summary>
            public override bool OnStateUpdate()
            {
                if (base.OnStateUpdate())
                    return true;
                else
                {
                    uint dwCurrentDistance = m_cPlayerCharacterControl.playerControl.GetRunDistance();
                    // Example: start 120 and current 123 report 3, and the start becomes 123.
                    uint dwOffsetDistance = dwCurrentDistance - m_dwStartDistance;
                    if (dwOffsetDistance != 0)
                    {
                        m_cPlayerCharacterControl.playerControl.OnWallRunScore(m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left, dwOffsetDistance);
                        m_dwStartDistance = dwCurrentDistance;
                    }
                    if (!CheckWallState())
                    {
                        m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_WallDown);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns 0 without writing x, so the sideways step stays at the 0 set by
            /// OnStateUpdate.
            /// </summary>
            protected override float MoveX()
            {
                return 0;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            /// <summary>
            /// Moves the height toward m_fWallBaseHeight by at most 1 unit per second and clamps so
            /// it lands exactly on it. Example: height 5.00, target 4.99 and deltaTime 0.02 give a
            /// step of -0.01, not -0.02.
            /// </summary>
            protected override void MoveY()
            {
                float height = GetRelativeY();

                float fY = 0;
                if (height > m_cPlayerCharacterControl.m_fWallBaseHeight)
                {
                    fY = -WallYSpeed * Time.deltaTime;
                    if (height + fY < m_cPlayerCharacterControl.m_fWallBaseHeight)
                        fY = height - m_cPlayerCharacterControl.m_fWallBaseHeight;
                }
                else if (height < m_cPlayerCharacterControl.m_fWallBaseHeight)
                {
                    fY = WallYSpeed * Time.deltaTime;
                    if (height + fY > m_cPlayerCharacterControl.m_fWallBaseHeight)
                        fY = m_cPlayerCharacterControl.m_fWallBaseHeight - height;
                }

                m_cPlayerCharacterControl.m_v3Movement.y = fY;
            }

            public override bool CanStateEnter()
            {
                return false;
            }

            public override bool CanStateExit()
            {
                return true;
            }
        }

        /// <summary>
        /// Jump off a wall: pushes away from the side that was run on while rising on the Jump
        /// curve, and falls after 0.6 s.
        /// </summary>
        private class CharacterControlState_WallDown : CharacterControlState_RecordHeight
        {
            protected const float G_Jump = 30f;
            protected const float JumpSpeed = 12f;

            /// <summary>
            /// Captured on entry so the push-away direction stays fixed for the whole jump.
            /// </summary>
            bool m_bIsLeft;

            public CharacterControlState_WallDown(PlayerCharacterControl ctrl) : base(ctrl) { }
            /// <summary>
            /// At 0.6 s the vertical speed is 12 - 30*0.6 = -6 and the height is 1.8 above the
            /// start; Fall then restarts from zero vertical speed at that height.
            /// </summary>
            protected override void InitTimer()
            {
                AddTimerEvent(new TimerEvent(0.6f, () =>
                {
                    m_cPlayerCharacterControl.ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                }));
            }

            public override void OnStateEnter()
            {
                base.OnStateEnter();

                m_bIsLeft = m_cPlayerCharacterControl.m_eWallState == eWallState.eWallState_Left;

                // One of Jump_01 to Jump_04, as in Jump.
                int no = UnityEngine.Random.Range(1, 5);
                m_cPlayerCharacterControl.m_cAnimation.Play(string.Format("Jump_{0}", no.ToString("00")));

                // Restores the weapon to the current hand, undoing the wall-side choice WallUp
                // made.
                if (m_cPlayerCharacterControl.playerControl.CheckCanAttack())
                    m_cPlayerCharacterControl.ResetWeaponPos(m_cPlayerCharacterControl.m_eNowHand);
            }

            /// <summary>
            /// Only WallRun leads here, through its own contact loss or WallCheck's jump click.
            /// </summary>
            public override bool CanStateEnter()
            {
                switch (m_cPlayerCharacterControl.m_eCurrentState)
                {
                    case eCharacterControlState.eCharacterControlState_WallRun:
                        return true;
                }
                return false;
            }

            public override bool CanStateExit()
            {
                return false;
            }

            /// <summary>
            /// Pushes away from the wall at half the real speed: positive x after a left wall,
            /// negative after a right wall.
            /// </summary>
            protected override float MoveX()
            {
                if (m_bIsLeft)
                    m_cPlayerCharacterControl.m_v3Movement.x = m_cPlayerCharacterControl.playerControl.GetRealSpeed() * 0.5f * Time.deltaTime;
                else
                    m_cPlayerCharacterControl.m_v3Movement.x = -m_cPlayerCharacterControl.playerControl.GetRealSpeed() * 0.5f * Time.deltaTime;

                return 0;
            }

            protected override void MoveY()
            {
                //最终高度，当前相对位置的高度
                float height = GetRelativeY();
                // Example: at t = 0.4 the target is base + 2.4, the apex of the push-off.
                float fNowJumpHeight = m_fBaseHeight + JumpSpeed * m_fRunTimer - 0.5f * G_Jump * m_fRunTimer * m_fRunTimer;

                m_cPlayerCharacterControl.m_v3Movement.y = fNowJumpHeight - height;
            }

            protected override void RotateX()
            {
                m_cPlayerCharacterControl.m_transModel.localEulerAngles = Vector3.zero;
            }

            public override bool CanAttack()
            {
                return false;
            }

            protected override void CameraPosY(ref Vector3 cameraPos, Vector3 playerPos)
            {
                if (cameraPos.y - playerPos.y <= CAMERA_Y_THRESHOLD) 
                {
                    cameraPos.y = Mathf.Lerp(cameraPos.y, playerPos.y + CAMERA_Y_THRESHOLD, 0.5f);
                }
            }
        }

        /// <summary>
        /// One instance per registered state, created once by RegistStates and reused on every
        /// entry.
        /// </summary>
        private Dictionary<eCharacterControlState, ICharacterState> m_dicCharacterStates;
        private eCharacterControlState m_eCurrentState;
        /// <summary>
        /// Pending state set by ChangeState and applied at the start of the next OnUpdate; None
        /// means no change is pending.
        /// </summary>
        private eCharacterControlState m_eNextState;

        /// <summary>
        /// Set when jump is clicked during TouchDown; TouchDown's 0.1 s event turns it into a jump.
        /// </summary>
        private bool m_bAutoJump = false;

        public PlayerControl playerControl { get; private set; }
        /// <summary>
        /// This frame's displacement in the local frame of the curve: x sideways, y vertical, z
        /// along the curve.
        /// </summary>
        private Vector3 m_v3Movement;

        private Stack<Vector3> m_movement;

        /// <summary>
        /// Camera offset and angles in the curve frame, kept between frames so the state hooks can
        /// ease them.
        /// </summary>
        private Vector3 m_v3CameraPos;
        private Vector3 m_v3CameraAngle;
        /// <summary>
        /// Follow distances along the curve and sideways; CameraFollow and the CameraPosX hooks
        /// ease them, and StartCameraOverride can take over the z value.
        /// </summary>
        private float m_fCameraFollowZ = CharacterControlState_Run.CAMERA_POS.z;
        private float m_fCameraFollowX = CharacterControlState_Run.CAMERA_POS.x;
        /// <summary>
        /// Starts true, so CameraFollow does not ease m_fCameraFollowZ until StartCameraOverride's
        /// timer has cleared it.
        /// </summary>
        private bool m_bStartOverride = true;

        private CharControl m_playerCharControl;
        private Animation m_cAnimation;
        private Transform m_transSelf;
        /// <summary>
        /// Model transform that RotateX yaws; it is the transform of the Animation component found
        /// in Init.
        /// </summary>
        private Transform m_transModel;

        private Transform m_transLeftAttPoint;
        private Transform m_transRightAttPoint;
        private Transform m_transTargetPoint;

        private GameObject m_objLeftWeaponModel;
        private GameObject m_objRightWeaponModel;

        private eEquipDefaultHand m_eEquipDefaultHand;
        /// <summary>
        /// Hand used outside wall states; OnCatchWeapon may reassign it at random.
        /// </summary>
        private eEquipDefaultHand m_eNowHand;

        private IPlayerInput inputManager;

        /// <summary>
        /// Glide timer read by Fly; OnUpdate adds deltaTime on every frame that reaches its end
        /// without a state change, and several transitions reset it.
        /// </summary>
        private float m_fFallTimer;

        /// <summary>
        /// Wall side written by WallUp's CanStateEnter and read by the wall states, the camera
        /// hooks and GetEquipHandState.
        /// </summary>
        private eWallState m_eWallState;

        /// <summary>
        /// Target height above the curve for WallRun, set by WallUp on entry.
        /// </summary>
        private float m_fWallBaseHeight;

        /// <summary>
        /// Total distance along the map, advanced by every Move; GetCustomMapDistance raises it to
        /// the map's start when it is behind.
        /// </summary>
        public float RunDistance { get; private set; }

        public Vector3 Pos { get { return m_transSelf.position; } }

        /// <summary>
        /// States are built here, so their constructors, including RushRun's Lua calls, run now;
        /// the GameObject references come later in Init.
        /// </summary>
        public PlayerCharacterControl(PlayerControl player)
        {
            m_eCurrentState = eCharacterControlState.None;
            m_eNextState = eCharacterControlState.None;
            playerControl = player;
            // Starting distance of 35; if the map starts further on, GetCustomMapDistance moves it
            // there.
            RunDistance = 35;

            m_dicCharacterStates = new Dictionary<eCharacterControlState, ICharacterState>();

            m_movement = new Stack<Vector3>();

            RegistStates();

            // The camera starts at the normal presets so the first frames of easing begin from the
            // expected offset.
            m_v3CameraPos = CharacterControlState_Run.CAMERA_POS;
            m_v3CameraAngle = CharacterControlState_Run.CAMERA_ROTATE;
        }

        #region Functions
        /// <summary>
        /// Must run before OnUpdate: the states use the input source, the character controller, the
        /// animation and the model transform set here.
        /// </summary>
        public void Init(GameObject go)
        {
            inputManager = new DirectInput();

            m_transSelf = go.transform;
            m_playerCharControl = go.GetComponent<CharControl>();

            // The Animation component may sit on a child model, so the children are searched when
            // the root has none.
            m_cAnimation = go.GetComponent<Animation>();
            if (m_cAnimation == null)
                m_cAnimation = go.GetComponentInChildren<Animation>();

            CharacterControlHelper component = go.GetComponent<CharacterControlHelper>();

            // The three attack clips are set up the same way so any hand's attack can layer over
            // movement.
            InitAttackMixAnimation(m_cAnimation["Attack_L"], component.AttackMixTrans);
            InitAttackMixAnimation(m_cAnimation["Attack_R"], component.AttackMixTrans);
            InitAttackMixAnimation(m_cAnimation["Attack"], component.AttackMixTrans);

            // Fly loops back and forth; the additive side clips are set up separately.
            m_cAnimation["Fly"].wrapMode = WrapMode.PingPong;
            InitFlyAnimation(m_cAnimation["Fly_L"]);
            InitFlyAnimation(m_cAnimation["Fly_R"]);


            m_transLeftAttPoint = component.LeftAttackPoint;
            m_transRightAttPoint = component.RightAttackPoint;
            m_transTargetPoint = component.TargetPoint;

            // Weapon models are the first child of each dummy, and a hand without a child stays
            // without a model, which the weapon methods check before use.
            if (component.WeaponDummy_L.childCount > 0)
                m_objLeftWeaponModel = component.WeaponDummy_L.GetChild(0).gameObject;

            if (component.WeaponDummy_R.childCount > 0)
                m_objRightWeaponModel = component.WeaponDummy_R.GetChild(0).gameObject;

            m_transModel = m_cAnimation.transform;
        }

        public void InitDefaultHand(eEquipDefaultHand hand)
        {
            m_eEquipDefaultHand = hand;
            m_eNowHand = m_eEquipDefaultHand;
        }

        public void InitCharControl()
        {
            m_playerCharControl.InitMatrix();
        }

        /// <summary>
        /// Layer 10 puts attacks above the fly layer 9, and the mixing transform limits the clip to
        /// that part of the skeleton, so an attack plays over running or flying; WrapMode.Once
        /// plays it a single time.
        /// </summary>
        private void InitAttackMixAnimation(AnimationState mix, Transform mixTrans)
        {
            mix.layer = 10;
            mix.AddMixingTransform(mixTrans);
            mix.wrapMode = WrapMode.Once;
            mix.blendMode = AnimationBlendMode.Blend;
        }

        /// <summary>
        /// Additive blending on layer 9 lets the side-lean clips add to the base Fly clip rather
        /// than replace it.
        /// </summary>
        private void InitFlyAnimation(AnimationState animate)
        {
            animate.layer = 9;
            animate.wrapMode = WrapMode.PingPong;
            animate.blendMode = AnimationBlendMode.Additive;
        }

        public Transform GetTargetTransform()
        {
            return m_transTargetPoint;
        }

        public Transform GetTransform()
        {
            return m_transSelf;
        }

        public Bounds GetCollider()
        {
            return m_playerCharControl.GetCollider().bounds;
        }

        public eCharacterControlState GetState()
        {
            return m_eCurrentState;
        }

        /// <summary>
        /// Moves the root transform directly; RunDistance and the state are not changed.
        /// </summary>
        public void SetPos(Vector3 pos)
        {
            m_transSelf.position = pos;
        }

        /// <summary>
        /// Only records the request; the switch happens at the start of the next OnUpdate, and if
        /// called twice in one frame the last request wins. CanStateEnter and CanStateExit are not
        /// checked here.
        /// </summary>
        public void ChangeState(eCharacterControlState state)
        {
            m_eNextState = state;
        }

        /// <summary>
        /// Returns the distance along the current map's curve, clamped at 0. Example: start 50 and
        /// RunDistance 35 give -15, so it returns 0 and also sets RunDistance to 50.
        /// </summary>
        private float GetCustomMapDistance()
        {
            float zOffset = RunDistance - playerControl.gameManager.mapManager.GetCurrentSceneMap().GetStartZ();
            if (zOffset < 0)
            {
                zOffset = 0;
                RunDistance = playerControl.gameManager.mapManager.GetCurrentSceneMap().GetStartZ();
            }
            return zOffset;
        }

        /// <summary>
        /// Every frame conversion in the states goes through this lookup on the current scene map's
        /// curve.
        /// </summary>
        private CurveControlPoint GetCustomCurvePoint(float dis)
        {
            return playerControl.gameManager.mapManager.GetCurrentSceneMap().GetCurveSystem().GetCurrentPoint(dis);
        }

        #region RegistStates
        /// <summary>
        /// Each enum value other than None that OnUpdate receives must have an entry here, or the
        /// dictionary lookup throws.
        /// </summary>
        private void RegistStates()
        {
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_Run, new CharacterControlState_Run(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_Jump, new CharacterControlState_Jump(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_Fall, new CharacterControlState_Fall(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_Fly, new CharacterControlState_Fly(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_TriggerJump, new CharacterControlState_TriggerJump(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_TouchDown, new CharacterControlState_TouchDown(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_WallUp, new CharacterControlState_WallUp(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_WallRun, new CharacterControlState_WallRun(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_WallDown, new CharacterControlState_WallDown(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_ReviveFly, new CharacterControlState_ReviveFly(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_RushRun, new CharacterControlState_RushRun(this));
            m_dicCharacterStates.Add(eCharacterControlState.eCharacterControlState_Ring, new CharacterControlState_Ring(this));
        }
        #endregion

        /// <summary>
        /// Per-frame driver: apply a pending change, run the current state, then try the input
        /// checks in a fixed order where the first that requests a change ends the frame.
        /// </summary>
        public void OnUpdate()
        {
            // Exit runs before enter; during the new state's OnStateEnter, m_eCurrentState still
            // holds the old state, and during OnStateExit m_eNextState holds the new one, and
            // several states rely on both.
            if (m_eNextState != eCharacterControlState.None)
            {
                if (m_eCurrentState != eCharacterControlState.None)
                    m_dicCharacterStates[m_eCurrentState].OnStateExit();
                m_dicCharacterStates[m_eNextState].OnStateEnter();
                m_eCurrentState = m_eNextState;
                m_eNextState = eCharacterControlState.None;
            }
            // Nothing happens until the first ChangeState.
            if (m_eCurrentState == eCharacterControlState.None)
                return;
            // A failed move or a state-requested change ends the frame before any input check.
            if (m_dicCharacterStates[m_eCurrentState].OnStateUpdate())
                return;
            // A timer event fired during the state update has already chosen the next state, so
            // input checks must not overwrite it.
            if (m_eNextState != eCharacterControlState.None)
                return;

            // Attacks are checked before movement changes and never end the frame.
            AttackCheck();
            // Order is jump, ground, wall, glide: a click is offered to Jump before WallCheck can
            // use it, and landing beats the wall and glide checks.
            if (CheckJump()) return;
            if (GroundCheck()) return;
            if (WallCheck()) return;
            if (FlyCheck()) return;

            // Reached only when no state change was requested this frame.
            m_fFallTimer += Time.deltaTime;
        }

        /// <summary>
        /// Requests Jump on a click when the current state lets go and Jump accepts the current
        /// state; in TouchDown the click is also buffered even when the lock refuses it.
        /// </summary>
        private bool CheckJump()
        {
            if (inputManager.GetJumpClick())
            {
                if (m_eCurrentState == eCharacterControlState.eCharacterControlState_TouchDown)
                    m_bAutoJump = true;

                if (!m_dicCharacterStates[m_eCurrentState].CanStateExit())
                    return false;
                if (!m_dicCharacterStates[eCharacterControlState.eCharacterControlState_Jump].CanStateEnter())
                    return false;
                ChangeState(eCharacterControlState.eCharacterControlState_Jump);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the controller's ground flag whatever rayDis is, so in GroundCheck the second
        /// test succeeds exactly when the first fails.
        /// </summary>
        protected bool IsGround(float rayDis)
        {
            return m_playerCharControl.GetIsGround();
        }

        /// <summary>
        /// Not grounded requests Fall, which only the grounded states accept; grounded requests
        /// TouchDown, which only Fall and Fly accept. Other combinations return false.
        /// </summary>
        private bool GroundCheck()
        {
            if (!m_dicCharacterStates[m_eCurrentState].CanStateExit())
                return false;
            if (!IsGround(0.3f))
            {
                if (!m_dicCharacterStates[eCharacterControlState.eCharacterControlState_Fall].CanStateEnter())
                    return false;
                ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                return true;
            }
            else if (IsGround(0.15f))
            {
                if (!m_dicCharacterStates[eCharacterControlState.eCharacterControlState_TouchDown].CanStateEnter())
                    return false;
                ChangeState(eCharacterControlState.eCharacterControlState_TouchDown);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Held jump starts a glide from Fall or ReviveFly; in Fly it keeps gliding because Fly
        /// refuses to re-enter itself; releasing jump in Fly requests Fall.
        /// </summary>
        private bool FlyCheck()
        {
            if (!m_dicCharacterStates[m_eCurrentState].CanStateExit())
                return false;
            if (inputManager.GetJumpDown())
            {
                if (!m_dicCharacterStates[eCharacterControlState.eCharacterControlState_Fly].CanStateEnter())
                    return false;
                ChangeState(eCharacterControlState.eCharacterControlState_Fly);
                return true;
            }
            else
            {
                if (m_eCurrentState != eCharacterControlState.eCharacterControlState_Fly)
                    return false;
                ChangeState(eCharacterControlState.eCharacterControlState_Fall);
                return true;
            }
        }

        /// <summary>
        /// Offers the click to WallDown first, then WallUp; WallUp's CanStateEnter runs before the
        /// click test, so its map query and flag update happen every frame spent in Fall or Fly.
        /// </summary>
        private bool WallCheck()
        {
            if (!m_dicCharacterStates[m_eCurrentState].CanStateExit())
                return false;

            if (m_dicCharacterStates[eCharacterControlState.eCharacterControlState_WallDown].CanStateEnter() && inputManager.GetJumpClick())
            {
                ChangeState(eCharacterControlState.eCharacterControlState_WallDown);
                return true;
            }
            else if (m_dicCharacterStates[eCharacterControlState.eCharacterControlState_WallUp].CanStateEnter() && inputManager.GetJumpClick())
            {
                ChangeState(eCharacterControlState.eCharacterControlState_WallUp);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs the click, the current state's consent and the player controller's consent; the
        /// state's CanAttack runs only after a click, which ReviveFly relies on.
        /// </summary>
        private void AttackCheck()
        {
            if ((inputManager.GetAttackClick()) && m_dicCharacterStates[m_eCurrentState].CanAttack())
            {
                if (playerControl.CheckCanAttack())
                {
                    string animateName;
                    // The hand is resolved before the attack so wall states swing with the hand
                    // away from the wall.
                    eEquipDefaultHand hand = GetEquipHandState();
                    playerControl.Attack(m_transLeftAttPoint, m_transRightAttPoint, hand);

                    // Left, Right, and anything else, such as Both, select Attack_L, Attack_R or
                    // Attack.
                    if (hand == eEquipDefaultHand.eEquipDefaultHand_Left)
                        animateName = "Attack_L";
                    else if (hand == eEquipDefaultHand.eEquipDefaultHand_Right)
                        animateName = "Attack_R";
                    else
                        animateName = "Attack";

                    AnimationState animation = m_cAnimation[animateName];

                    // The attack clip is reset and enabled at full weight, then its normalizedTime
                    // is set to f / 0.4 per step, so f of 0.2 places it at the midpoint.
                    Timer.instance.CreateTimer(false).DoDirectly((f) => 
                    {
                        m_cAnimation[animateName].normalizedTime = 0;
                        m_cAnimation[animateName].enabled = true;
                        m_cAnimation[animateName].weight = 1;
                    }).PreFrame(0.4f, (f)=> 
                    {
                        float rate = f / 0.4f;
                        m_cAnimation[animateName].normalizedTime = rate;
                    });
                }
            }
        }

        /// <summary>
        /// Stops every clip on the component, not just the side animations.
        /// </summary>
        public void ResetFlyAnimate()
        {
            m_cAnimation["Fly_L"].enabled = false;
            m_cAnimation["Fly_R"].enabled = false;
            m_cAnimation.Stop();
        }

        /// <summary>
        /// Full weight on both additive clips; Fly and ReviveFly then move them through
        /// normalizedTime.
        /// </summary>
        private void ActiveFlySideAnimate()
        {
            m_cAnimation["Fly_L"].enabled = true;
            m_cAnimation["Fly_L"].weight = 1;
            m_cAnimation["Fly_R"].enabled = true;
            m_cAnimation["Fly_R"].weight = 1;
        }

        /// <summary>
        /// Puts the character back into a neutral pose, detaches it from its parent and shows the
        /// weapon models for the equipped default hand.
        /// </summary>
        public void Dispose()
        {
            m_transModel.localRotation = Quaternion.identity;
            ResetFlyAnimate();
            m_transSelf.SetParent(null);

            if (m_objLeftWeaponModel)
                m_objLeftWeaponModel.SetActive(m_eEquipDefaultHand == eEquipDefaultHand.eEquipDefaultHand_Left || 
                    m_eEquipDefaultHand == eEquipDefaultHand.eEquipDefaultHand_Both);

            if (m_objRightWeaponModel)
                m_objRightWeaponModel.SetActive(m_eEquipDefaultHand == eEquipDefaultHand.eEquipDefaultHand_Right || 
                    m_eEquipDefaultHand == eEquipDefaultHand.eEquipDefaultHand_Both);
        }

        /// <summary>
        /// Shows the left model for Left or Both and the right model for Right or Both; a hand
        /// without a model is skipped.
        /// </summary>
        private void ResetWeaponPos(eEquipDefaultHand hState)
        {
            if (m_objLeftWeaponModel)
                m_objLeftWeaponModel.SetActive(hState == eEquipDefaultHand.eEquipDefaultHand_Left || hState == eEquipDefaultHand.eEquipDefaultHand_Both);

            if (m_objRightWeaponModel)
                m_objRightWeaponModel.SetActive(hState == eEquipDefaultHand.eEquipDefaultHand_Right || hState == eEquipDefaultHand.eEquipDefaultHand_Both);
        }

        /// <summary>
        /// During WallUp and WallRun the hand away from the wall is used: left for a right wall,
        /// right otherwise; all other states use m_eNowHand.
        /// </summary>
        private eEquipDefaultHand GetEquipHandState()
        {
            if (m_eCurrentState == eCharacterControlState.eCharacterControlState_WallUp || m_eCurrentState == eCharacterControlState.eCharacterControlState_WallRun)
            {
                if (m_eWallState == eWallState.eWallState_Right)
                    return eEquipDefaultHand.eEquipDefaultHand_Left;
                else
                    return eEquipDefaultHand.eEquipDefaultHand_Right;
            }
            else
            {
                return m_eNowHand;
            }
        }

        public void OnThrowWeapon()
        {
            if (m_objLeftWeaponModel)
                m_objLeftWeaponModel.SetActive(false);

            if (m_objRightWeaponModel)
                m_objRightWeaponModel.SetActive(false);
        }

        /// <summary>
        /// A one-handed wielder catches in a random hand with even odds, while Both stays Both; the
        /// displayed hand still follows the wall rule.
        /// </summary>
        public void OnCatchWeapon()
        {
            if (!playerControl.CheckCanAttack())
                return;
            if (m_eNowHand != eEquipDefaultHand.eEquipDefaultHand_Both)
            {
                m_eNowHand = (UnityEngine.Random.value < 0.5) ? eEquipDefaultHand.eEquipDefaultHand_Left : eEquipDefaultHand.eEquipDefaultHand_Right;
            }
            ResetWeaponPos(GetEquipHandState());
        }

        /// <summary>
        /// Takes over the camera's follow distance, moving it from -6.51 to -8 over 0.3 s; the
        /// DoDirectly callback then clears the flag so CameraFollow resumes easing it back toward
        /// -6.51.
        /// </summary>
        public void StartCameraOverride()
        {
            m_bStartOverride = true;
            Timer.instance.CreateTimer(false).PreFrame(0.3f, (f) => 
            {
                m_fCameraFollowZ = Mathf.Lerp(CharacterControlState_Run.CAMERA_POS.z, -8, f);
            }).DoDirectly((f) => 
            {
                m_bStartOverride = false;
            });
        }
        #endregion
    }
}
