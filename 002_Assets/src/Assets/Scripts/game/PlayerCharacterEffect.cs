/*
 * Drives the player character's visual effects: particle systems, groups of models switched on and
 * off, the fly thruster's Animation clips, and screen effects found under the main camera. The
 * constructor must run while the SceneCameraHelper object exists, because it looks up the camera
 * effect helper once and caches it. Start/Stop pairs switch each effect, and the gold and revive
 * effects undo themselves through Timer callbacks. FlyLoopAnimation and FlyAnimateChecker need
 * repeated calls during and after flight, and ClearAllEffects returns everything to the default
 * look.
 */
using UnityEngine;
using U3DTools.TimerSystem;

namespace ARunGame
{
    public class PlayerCharacterEffect
    {
        private CharacterControlHelper m_ControlHelper;
        private ICameraEffectHelper m_CameraEffectHelper;
        private GameObject m_objFlyPart;
        private ITrailStoper m_FlyTrail;
        public PlayerCharacterEffect(CharacterControlHelper helper)
        {
            m_ControlHelper = helper;
            // The fly thruster object starts hidden; StartFlyEffect shows it, and
            // FlyAnimateChecker hides it again once the closing clip has finished.
            m_objFlyPart = m_ControlHelper.FlyPartAnimate.gameObject;
            m_objFlyPart.SetActive(false);
            m_FlyTrail = m_ControlHelper.FlyPartAnimate.gameObject.GetComponent<ITrailStoper>();
            // ClampForever keeps FlyOpen holding its last frame instead of stopping or looping, so
            // FlyLoopAnimation can keep setting normalizedTime while the clip stays enabled.
            m_ControlHelper.FlyPartAnimate["FlyOpen"].wrapMode = WrapMode.ClampForever;

            // 获取相机特效
            GameObject objCameraHelper = GameObject.Find("SceneCameraHelper");
            // The screen effects are reached through the scene helper's main camera, and the
            // effect helper is taken from that camera or one of its children.
            GameObject objMainCera = objCameraHelper.GetComponent<ISceneCameraHelper>().GetMainCamera();
            ICameraEffectHelper camEffectHelper = objMainCera.GetComponentInChildren<ICameraEffectHelper>();
            m_CameraEffectHelper = camEffectHelper;
        }
        public void StartFlyEffect()
        {
            m_objFlyPart.SetActive(true);
            m_FlyTrail.StartTrail();
            // Full weight and enabled let FlyOpen drive the thruster pose, and FlyLoopAnimation
            // then overrides its position each time it is called.
            m_ControlHelper.FlyPartAnimate["FlyOpen"].weight = 1f;
            m_ControlHelper.FlyPartAnimate["FlyOpen"].enabled = true;
            // FlyFlashObject is optional; the Unity bool check skips it when it is unassigned or
            // destroyed.
            if (m_ControlHelper.FlyFlashObject)
                m_ControlHelper.FlyFlashObject.SetActive(true);
        }
        /// <summary>
        /// Maps f to a position in FlyOpen: up to 1.1 the clip runs straight through, and after
        /// that only the 0.7–1.1 stretch repeats. Example: f = 2.0 becomes 1.3, the loop takes it
        /// to 0.9, 0.5 and then 0.1, and adding 0.7 gives 0.8, so normalizedTime is 0.8 / 1.1 ≈
        /// 0.73.
        /// </summary>
        public void FlyLoopAnimation(float f)
        {
            // 由于动作有点长，所以取0.4那段
            if( f>1.1f )
            {
                f -= 0.7f;
                // Subtracting 0.4 until the value is at most 0.4 leaves a remainder in (0, 0.4],
                // so f ends in (0.7, 1.1] and normalizedTime never passes 1; for example, f = 1.5
                // lands exactly on 1.1.
                while( f > 0.4f )
                    f -= 0.4f;
                f += 0.7f;
            }
            m_ControlHelper.FlyPartAnimate["FlyOpen"].normalizedTime = f / 1.1f;
        }
        public void StopFlyEffect()
        {
            if (m_ControlHelper.FlyFlashObject)
                m_ControlHelper.FlyFlashObject.SetActive(false);
            m_FlyTrail.StopTrail();
            // FlyAnimateChecker later tests this disabled FlyOpen state to tell that the thruster
            // is closing.
            m_ControlHelper.FlyPartAnimate["FlyOpen"].enabled = false;
            m_ControlHelper.FlyPartAnimate.Play("FlyClose");
        }
        /// <summary>
        /// Hides the thruster only after flight has stopped and FlyClose is no longer playing, so
        /// it must be called repeatedly after StopFlyEffect to catch that moment.
        /// </summary>
        public void FlyAnimateChecker()
        {
            // 关闭动画播放结束的飞行推进器
            if (m_objFlyPart.activeSelf && m_ControlHelper.FlyPartAnimate["FlyOpen"].enabled == false && m_ControlHelper.FlyPartAnimate.IsPlaying("FlyClose")==false)
                m_objFlyPart.SetActive(false);
        }

        public void StartWallEffect(bool isLeft)
        {
            if (isLeft)
                StartEffect(m_ControlHelper.LeftWallEffect);
            else StartEffect(m_ControlHelper.RightWallEffect);
        }

        public void StopWallEffect()
        {
            // Both sides are stopped because the caller does not say which side was started.
            StopEffect(m_ControlHelper.LeftWallEffect);
            StopEffect(m_ControlHelper.RightWallEffect);
        }

        public void StartRingScreenEffect()
        {
            SetSingleObjectState(m_CameraEffectHelper.GetRingScreenEffect(), true);
        }
        public void StopRingScreebEffect()
        {
            SetSingleObjectState(m_CameraEffectHelper.GetRingScreenEffect(), false);
        }

        public void StartGetHitScreenEffect()
        {
            m_CameraEffectHelper.GetGetHitScreenEffect().SetActive(true);
        }
        public void StopGetHitScreenEffect()
        {
            m_CameraEffectHelper.GetGetHitScreenEffect().SetActive(false);
        }
        public void StartGoldComboScreenEffect()
        {
            // The gold combo screen effect stays on until StopGoldComboScreenEffect is called;
            // only the GainGoldModels are timed, shown in the DoDirectly callback and hidden by
            // the OneShot callback after GainGoldEffectLength.
            SetSingleObjectState(m_CameraEffectHelper.GetGoldComboScreenEffect(), true);
            U3DTools.TimerSystem.Timer.instance.CreateTimer( false )
                .DoDirectly( ( f ) =>
                {
                    SetArrayObjectState( m_ControlHelper.GainGoldModels, true );
                } )
                .OneShot( m_ControlHelper.GainGoldEffectLength, ( f ) =>
                 {
                     SetArrayObjectState( m_ControlHelper.GainGoldModels, false );
                 } );
        }
        public void StopGoldComboScreenEffect()
        {
            SetSingleObjectState(m_CameraEffectHelper.GetGoldComboScreenEffect(), false);
            // The gold models are hidden here as well, because the timer from
            // StartGoldComboScreenEffect may not have fired yet.
            SetArrayObjectState(m_ControlHelper.GainGoldModels, false);
        }

        public void StartRushEffect()
        {
            m_CameraEffectHelper.EnableRushEffect();
        }
        public void StopRushEffect()
        {
            m_CameraEffectHelper.DisableRushEffect();
        }

        public void StartShieldEffect()
        {
            StartEffect(m_ControlHelper.ShieldEffect);
        }
        public void StopShieldEffect()
        {
            StopEffect(m_ControlHelper.ShieldEffect);
        }
        public void StartMagnetEffect()
        {
            StartEffect(m_ControlHelper.MagnetEffect);
        }
        public void StopMagnetEffect()
        {
            StopEffect(m_ControlHelper.MagnetEffect);
        }
        public void StartTriggerJumpEffect()
        {
            StartEffect(m_ControlHelper.TriggerJumpEffect);
        }
        public void StopTriggerJumpEffect()
        {
            StopEffect(m_ControlHelper.TriggerJumpEffect);
        }

        public void PlayGainEnergyEffect()
        {
            StartEffect(m_ControlHelper.GainEnergyEffect);
        }

        /// <summary>
        /// Swaps the normal models for the death models; PlayReviveEffect and ClearAllEffects swap
        /// them back.
        /// </summary>
        public void PlayDeathEffect()
        {
            SetArrayObjectState(m_ControlHelper.EntityModels, false);
            SetArrayObjectState( m_ControlHelper.DeathModels, true );
        }

        public void PlayReviveEffect()
        {
            // Starts from the death look plus the revive object, then after ReviveEffectLength
            // removes the revive object and restores the normal models.
            U3DTools.TimerSystem.Timer.instance.CreateTimer( false )
                .DoDirectly( ( f ) =>
                   {
                       PlayDeathEffect();
                       SetSingleObjectState( m_ControlHelper.ReviveEffectObj, true );
                   } )
                .OneShot( m_ControlHelper.ReviveEffectLength, ( f ) =>
                  {
                      SetSingleObjectState( m_ControlHelper.ReviveEffectObj, false );
                      SetArrayObjectState( m_ControlHelper.EntityModels, true );
                      SetArrayObjectState( m_ControlHelper.DeathModels, false );
                  } );
        }

        public void PlayFeetEffect()
        {
            SetArrayObjectState( m_ControlHelper.FeetModels, true );
        }
        public void StopFeetEffect()
        {
            SetArrayObjectState( m_ControlHelper.FeetModels, false );
        }

        // 工具函数
        private void SetArrayObjectState(GameObject[] arr, bool state)
        {
            for (int i = 0; i < arr.Length; i++)
                SetSingleObjectState(arr[i], state);
        }
        /// <summary>
        /// The Unity bool check skips null or destroyed objects, so slots left empty in the helper
        /// are ignored.
        /// </summary>
        private void SetSingleObjectState(GameObject obj, bool state)
        {
            if (obj)
                obj.SetActive(state);
        }
        private void StartEffect(ParticleSystem particle)
        {
            if (!particle)
                return;
            particle.Play();
        }
        private void StopEffect(ParticleSystem particle)
        {
            if (!particle)
                return;
            // Calling Clear after Stop removes particles already emitted, so the effect vanishes
            // at once instead of fading out.
            particle.Stop();
            particle.Clear();
        } 

        /// <summary>
        /// Returns the character to its default look: all listed effects off, normal models shown,
        /// and the gold, death and revive objects hidden.
        /// </summary>
        public void ClearAllEffects()
        {
            StopShieldEffect();
            StopMagnetEffect();
            StopTriggerJumpEffect();
            StopFlyEffect();
            StopRushEffect();
            StopWallEffect();

            StopRingScreebEffect();
            StopGetHitScreenEffect();
            StopGoldComboScreenEffect();
            StopFeetEffect();

            SetArrayObjectState(m_ControlHelper.EntityModels, true);
            SetArrayObjectState(m_ControlHelper.GainGoldModels, false);
            SetArrayObjectState(m_ControlHelper.DeathModels, false);

            if (m_ControlHelper.ReviveEffectObj)
                m_ControlHelper.ReviveEffectObj.SetActive(false);

            // StopFlyEffect only starts FlyClose, so the thruster is hidden here directly instead
            // of waiting for FlyAnimateChecker.
            m_objFlyPart.SetActive(false);
        }
    }
}
