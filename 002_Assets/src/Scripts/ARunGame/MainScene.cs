/*
 * Runs the character-select scene as a lazily created singleton that puts character models on five
 * rotating pedestals. Init pads the character list with 0 for empty pedestals, spawns the models
 * and places them around the selected one. m_iEffIndex names the pedestal that holds the
 * selection. MoveForward and MoveBackward animate the pedestals and then shift three indices, with
 * m_bMoving blocking overlapping moves. The start-run methods play an intro sequence before
 * handing control to GameManager, and ResetMainScene undoes it. SetCharacterToExtraPostion caches
 * state that ResetCharacterPostion, OnCharacterRotate and ShowClickAnimation read later.
 */
using UnityEngine;
using System;
using U3DTools.Utility;
using U3DTools.Assets;
using U3DTools.UISystem;
using U3DTools.TimerSystem;
using U3DTools.SoundSystem;
using System.Collections.Generic;

namespace ARunGame
{
	public class MainScene
	{
		#region single
		private static MainScene m_instance = null;
		
		public static MainScene instance
		{
			get
			{
				if (m_instance == null)
					m_instance = new MainScene();
				return m_instance;
			}
		}
		#endregion

		/// <summary>
		/// Number of pedestals; Init pads the character list to at least this length.
		/// </summary>
		private const int PEDESTAL_COUNT = 5;

		/// <summary>
		/// Anchor for the run intro; the camera and character offsets from the animation curves are
		/// added to it.
		/// </summary>
		public static readonly Vector3 START_POS = new Vector3(10000, 0, 35);

		private ITouchInput m_touchControl = null;
		
		private GameObject m_objCamera = null;
		private Transform m_transMainCamera = null;
		private GameObject m_objRenderCamera = null;

		/// <summary>
		/// Index into m_lstCharacterIDs of the selected character.
		/// </summary>
		private int m_iSelectedIndex = 0;

		private List<uint> m_lstCharacterIDs = new List<uint>();
		private CharGameObjectControl m_cCharGameObjectControl = new CharGameObjectControl();

		/// <summary>
		/// Rotation offset used to pick which pedestal's MoveForward/MoveBackward result each
		/// pedestal takes during a move.
		/// </summary>
		private int m_iMidPIndex = 0;
		/// <summary>
		/// Pedestal holding the selected character; it starts at 2, the middle of five.
		/// </summary>
		private int m_iEffIndex = 2;

		private MainSceneHelper m_cMainHelper = null;

		private bool m_bMoving = false;

		/// <summary>
		/// Subscribes OnUpdate to the SupportBehaviour update delegate and looks up helper objects
		/// by name, so those objects must exist in the scene when instance is first read.
		/// </summary>
		MainScene()
		{
			SupportBehaviour.instance.m_deleOnUpdate += OnUpdate;
			ISceneCameraHelper helper = GameObject.Find("SceneCameraHelper").GetComponent<ISceneCameraHelper>();
			m_objRenderCamera = helper.GetRenderCamera();
			m_transMainCamera = helper.GetMainCamera().transform;
			m_objCamera = helper.GetSceneCamera();
			m_cMainHelper = GameObject.Find("MainSceneHelper").GetComponent<MainSceneHelper>();
			m_touchControl = GameObject.Find("MainSceneTouchEvent").GetComponent<ITouchInput>();
		}

		public int GetSelectedIndex()
		{
			return m_iSelectedIndex;
		}

		public bool GetMoving()
		{
			return m_bMoving;
		}

		public CharGameObjectControl GetCharGameObjectControl()
		{
			return m_cCharGameObjectControl;
		}
		
		public void AddCharacter(uint id)
		{
			m_lstCharacterIDs.Add(id);
		}

		/// <summary>
		/// Must follow all AddCharacter calls. Example: three IDs [a, b, c] become [a, b, c, 0, 0],
		/// and the zeros act as empty pedestals.
		/// </summary>
		public void Init()
		{
			if (m_lstCharacterIDs.Count < PEDESTAL_COUNT)
			{
				int iCount = m_lstCharacterIDs.Count;
				for(int i = iCount; i < PEDESTAL_COUNT; i ++)
					m_lstCharacterIDs.Add(0);
			}
				
			// If the selected ID is not in the list, m_iSelectedIndex keeps its previous value.
			for (int i = 0; i < m_lstCharacterIDs.Count; i ++)
			{
				if (m_lstCharacterIDs[i] == PlayerManager.instance.SelectedChatacter)
				{
					m_iSelectedIndex = i;
					break;
				}
			}
			
			// Every non-empty character is spawned hidden with lights off; only those placed on a
			// pedestal below are shown again.
			for (int i = 0; i < m_lstCharacterIDs.Count; i ++)
			{
				if (m_lstCharacterIDs[i] == 0)
					continue;
				
				GameObject goCharacter = InitCharacterModel(m_lstCharacterIDs[i], m_cMainHelper.transform);
				CharacterControlHelper helper = goCharacter.GetComponent<CharacterControlHelper>();
				goCharacter.SetActive(false);
				helper.FlyPartAnimate.gameObject.SetActive(false);
				SetSelectedLightState(helper, false);
				SetRunLightState(helper, false);
				m_cCharGameObjectControl.InitChar(m_lstCharacterIDs[i], helper);
			}
			// Pedestal m_iEffIndex + i gets character m_iSelectedIndex + i, both wrapped. Example:
			// five entries, selected 1, eff 2: i = 0 puts character 1 on pedestal 2, and i = 4
			// puts character 0 on pedestal 1. In a longer list, only the five characters from the
			// selected one onward are placed.
			for (int i = 0; i < PEDESTAL_COUNT; i ++)
			{
				int iIndex = RepeatIndex(PEDESTAL_COUNT, m_iEffIndex + i);
				Transform parent = m_cMainHelper.positions[iIndex].transform;
				int cIndex = RepeatIndex(m_lstCharacterIDs.Count, m_iSelectedIndex + i);
				uint cID = m_lstCharacterIDs[cIndex];
				if (cID == 0)
					continue;
				
				m_cCharGameObjectControl.GetCharObject(cID).transform.SetParent(parent);
				m_cCharGameObjectControl.GetCharObject(cID).transform.localPosition = Vector3.zero;
				m_cCharGameObjectControl.GetCharObject(cID).SetActive(true);
				m_cMainHelper.positions[iIndex].glowEffect.SetActive(false);
				m_cCharGameObjectControl.RefreshCharEquip(cID);

				// Characters the player does not own are shown locked, without equipment.
				if (!PlayerManager.instance.CheckCharacter(cID))
				{
					m_cCharGameObjectControl.LockCharacter(cID);
					m_cCharGameObjectControl.SetCharEquipState(cID, false);
				}
			}
			m_cMainHelper.positions[m_iEffIndex].glowEffect.SetActive(true);

			SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), true);

			// Touch is enabled here only when the first-enter guide state is already set;
			// otherwise the Lua guide starts.
			if (!PlayerManager.instance.pGuide.CheckGuideState(eGameGuideEntrance.eGameGuideEntrance_FirstEnterGame))
			{
				LuaManagerHelper.instance.CallLuaFunc.Invoke("GuideEnter", 1);
			}
			else
			{
				EnableTouch();
			}

			SoundManager.instance.PlayBGSound(90102);
		}

		void SetSelectedLightState(CharacterControlHelper helper, bool b)
		{
			if (!helper)
				return;
			for (int i = 0; i < helper.SelectedLights.Length; i ++)
			{
				helper.SelectedLights[i].SetActive(b);
			}
		}

		void SetRunLightState(CharacterControlHelper helper, bool b)
		{
			if (!helper)
				return;
			for (int i = 0; i < helper.RunLights.Length; i ++)
			{
				helper.RunLights[i].SetActive(b);
			}
		}
		
		GameObject InitCharacterModel(uint id, Transform parent)
		{
			uint modelID = StaticDataManager.instance.charactersData.GetValue(id).Model;
			GameObject goModel = GameObject.Instantiate(AssetsManager.instance.LoadAsset<GameObject>(modelID));
			goModel.transform.SetParent(parent);
			goModel.transform.localPosition = Vector3.zero;
			goModel.name = string.Format("Character_{0}", id);
			return goModel;
		}

		public void EnableTouch()
		{
			if (m_touchControl != null)
				m_touchControl.EnableTouch();
		}
		
		public void DisableTouch()
		{
			if (m_touchControl != null)
				m_touchControl.DisableTouch();
		}

		public void EnableRotate()
		{
			if (m_touchControl != null)
				m_touchControl.EnableRotate();
		}
		
		public void DisableRotate()
		{
			if (m_touchControl != null)
				m_touchControl.DisableRotate();
		}

		/// <summary>
		/// Moving is refused while a move runs or when the previous list entry is empty, so padding
		/// zeros stop the carousel.
		/// </summary>
		public void MoveForward()
		{
			if (m_bMoving)
				return;
			if (m_lstCharacterIDs[RepeatIndex(m_lstCharacterIDs.Count, m_iSelectedIndex - 1)] == 0)
				return;
			SoundManager.instance.PlaySound(90402);
			UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetEventHandleID", "OnMainSceneMoveStart")));
			if (m_lstCharacterIDs[m_iSelectedIndex] != 0)
			{
				Animation ani = m_cCharGameObjectControl.GetAnimation(m_lstCharacterIDs[m_iSelectedIndex]);
				if (ani)
					ani.Play("Idle");
			}
			m_bMoving = true;
			m_cMainHelper.positions[m_iEffIndex].glowEffect.SetActive(false);
			SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), false);
			// f / 0.8 gives the progress of the 0.8-second step. Each pedestal i takes the
			// position reported by pedestal (m_iMidPIndex + i).
			Timer.instance.CreateTimer(false).PreFrame(0.8f, (f) =>
			                                           {
				float fPosZ = f / 0.8f;
				for (int i = 0; i < m_cMainHelper.positions.Length; i ++)
				{
					m_cMainHelper.positions[i].transform.position = m_cMainHelper.positions[RepeatIndex(PEDESTAL_COUNT, m_iMidPIndex + i)].MoveForward(fPosZ);
				}
			}).DoDirectly((f) =>
			              {
				// The selection moves to the previous character, and the selected pedestal shifts
				// with it so that pedestal stays under the selection.
				m_iMidPIndex = RepeatIndex(PEDESTAL_COUNT, m_iMidPIndex + 1);
				m_iSelectedIndex = RepeatIndex(m_lstCharacterIDs.Count, m_iSelectedIndex - 1);
				m_iEffIndex = RepeatIndex(PEDESTAL_COUNT, m_iEffIndex - 1);
				SetSelectCharacter();
				m_bMoving = false;

				UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetEventHandleID", "OnMainSceneMoveOver")));
			});
		}

		/// <summary>
		/// Lights are set before the checks, but the idle pose, the glow and the PlayerManager
		/// selection are updated only for a non-empty, owned character. Scrolling onto a locked one
		/// leaves the stored selection unchanged.
		/// </summary>
		void SetSelectCharacter()
		{
			SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), true);
			if (m_lstCharacterIDs[m_iSelectedIndex] == 0)
				return;
			if (!PlayerManager.instance.CheckCharacter(m_lstCharacterIDs[m_iSelectedIndex]))
				return;
			Animation ani = m_cCharGameObjectControl.GetAnimation(m_lstCharacterIDs[m_iSelectedIndex]);
			if (ani)
				ani.Play("Idle_Stand");
			m_cMainHelper.positions[m_iEffIndex].glowEffect.SetActive(true);

			PlayerManager.instance.SetSelectedCharacter(m_lstCharacterIDs[m_iSelectedIndex]);
		}

		/// <summary>
		/// Mirror of MoveForward: it checks the next entry and moves every index the opposite way.
		/// </summary>
		public void MoveBackward()
		{
			if (m_bMoving)
				return;
			if (m_lstCharacterIDs[RepeatIndex(m_lstCharacterIDs.Count, m_iSelectedIndex + 1)] == 0)
				return;
			SoundManager.instance.PlaySound(90402);
			UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetEventHandleID", "OnMainSceneMoveStart")));
			if (m_lstCharacterIDs[m_iSelectedIndex] != 0)
			{
				Animation ani = m_cCharGameObjectControl.GetAnimation(m_lstCharacterIDs[m_iSelectedIndex]);
				if (ani)
					ani.Play("Idle");
			}
			m_bMoving = true;
			m_cMainHelper.positions[m_iEffIndex].glowEffect.SetActive(false);
			SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), false);
			Timer.instance.CreateTimer(false).PreFrame(0.8f, (f) =>
			                                           {
				float fPosZ = f / 0.8f;
				for (int i = 0; i < m_cMainHelper.positions.Length; i ++)
				{
					m_cMainHelper.positions[i].transform.position = m_cMainHelper.positions[RepeatIndex(PEDESTAL_COUNT, m_iMidPIndex + i)].MoveBackward(fPosZ);
				}
			}).DoDirectly((f) =>
			              {
				m_iMidPIndex = RepeatIndex(PEDESTAL_COUNT, m_iMidPIndex - 1);
				m_iSelectedIndex = RepeatIndex(m_lstCharacterIDs.Count, m_iSelectedIndex + 1);
				m_iEffIndex = RepeatIndex(PEDESTAL_COUNT, m_iEffIndex + 1);
				SetSelectCharacter();
				m_bMoving = false;
				
				UIEventHandle.instance.CallEvent(Convert.ToUInt32(LuaManagerHelper.instance.CallLuaFunc.Invoke("GetEventHandleID", "OnMainSceneMoveOver")));
			});
		}

		/// <summary>
		/// Wraps index into [0, max); max must be positive. Example: max 5 turns -1 into 4 and 7
		/// into 2.
		/// </summary>
		int RepeatIndex(int max, int index)
		{
			while(index < 0)
				index += max;
			while(index >= max)
				index -= max;
			return index;
		}

		/// <summary>
		/// Cleared for the run intro so OnUpdate stops forcing Idle on the running character;
		/// ResetMainScene sets it again.
		/// </summary>
		private bool m_bNeedUpdate = true;
		/// <summary>
		/// Chained timer steps run in order. First an effect spawns and the StartRun clip is driven
		/// by hand through normalizedTime, then the character sinks 2.5 units. Next the scene
		/// camera is swapped for the main camera and the character's open models replace its entity
		/// models at the curve start. The curves then play, and finally equipment, the in-game UI
		/// and GameManager.StartRun follow.
		/// </summary>
		void StartRunAnimation(uint bgID)
		{
			m_bNeedUpdate = false;
			DisableTouch();
			Animation animate = m_cCharGameObjectControl.GetAnimation(m_lstCharacterIDs[m_iSelectedIndex]);
			Transform cTrans = m_cCharGameObjectControl.GetCharObject(m_lstCharacterIDs[m_iSelectedIndex]).transform;
			cTrans.SetParent(null);
			Vector3 cPosFrom_1 = cTrans.position ;
			Vector3 cPosTo_1 = cPosFrom_1 - new Vector3(0, 2.5f, 0);
			GameObject eff = null;
			Vector3 cPos_2 = START_POS;
			// The camera and character curves come from the MarchInAnimation resource.
			AnimationCurveHelper aHelper = Resources.Load<GameObject>("MarchInAnimation").GetComponent<AnimationCurveHelper>();
			// These flags make the one-time actions inside the per-frame curve step fire once.
			bool opEffed = false;
			bool opModel = false;

			Timer.instance.CreateTimer(false).DoDirectly((f) =>
			{
				eff = GameObject.Instantiate(AssetsManager.instance.LoadAsset<GameObject>(80601), cTrans.position, Quaternion.identity);
				animate.Stop();
				animate["StartRun"].enabled = true;
				animate["StartRun"].weight = 1f;
			}).PreFrame(1f, (f) => 
			           {
				// f divided by the step length gives 0-1 progress.
				float normTime1 = f / 1f;
				animate["StartRun"].normalizedTime = normTime1;
			}).DoDirectly((f) =>
			              {
				animate["StartRun"].enabled = false;
			}).OneShot(0.2f).PreFrame(0.3f, (f) =>
			                          {
				float fTime = f / 0.3f;
				cTrans.position = Vector3.Lerp(cPosFrom_1, cPosTo_1, fTime);
			}).OneShot(0.5f).DoDirectly((f) =>
			                            {
				GameObject.Destroy(eff);
				SetRunLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), true);
				SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), false);

				m_objCamera.SetActive(false);
				m_transMainCamera.gameObject.SetActive(true);
				for(int i = 0; i < m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).EntityModels.Length; i ++)
					m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).EntityModels[i].SetActive(false);
				for(int i = 0; i < m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).OpenModels.Length; i ++)
					m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).OpenModels[i].SetActive(true);
				m_transMainCamera.position = cPos_2 + new Vector3(aHelper.CameraPosX.Evaluate(0), aHelper.CameraPosY.Evaluate(0), aHelper.CameraPosZ.Evaluate(0));
				m_transMainCamera.eulerAngles = new Vector3(aHelper.CameraRotateX.Evaluate(0), aHelper.CameraRotateY.Evaluate(0), aHelper.CameraRotateZ.Evaluate(0));
				cTrans.position = cPos_2 + new Vector3(aHelper.CharacterPosX.Evaluate(0), aHelper.CharacterPosY.Evaluate(0), aHelper.CharacterPosZ.Evaluate(0));

				m_cCharGameObjectControl.SetCharEquipState(m_lstCharacterIDs[m_iSelectedIndex], false);
				SoundManager.instance.PlayBGSound(bgID);
			}).PreFrame(aHelper.CameraAnimationTime, (f) =>
			                             {
				m_transMainCamera.position = cPos_2 + new Vector3(aHelper.CameraPosX.Evaluate(f), aHelper.CameraPosY.Evaluate(f), aHelper.CameraPosZ.Evaluate(f));
				m_transMainCamera.eulerAngles = new Vector3(aHelper.CameraRotateX.Evaluate(f), aHelper.CameraRotateY.Evaluate(f), aHelper.CameraRotateZ.Evaluate(f));
				cTrans.position = cPos_2 + new Vector3(aHelper.CharacterPosX.Evaluate(f), aHelper.CharacterPosY.Evaluate(f), aHelper.CharacterPosZ.Evaluate(f));
				// Once f reaches CharacterAnimationTime, the open effect spawns (unless
				// openEffectID is 0), is destroyed after openEffectDuration, and ReadyRun plays.
				if (!opEffed && f >= aHelper.CharacterAnimationTime)
				{
					opEffed = true;
					if (m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).openEffectID != 0)
					{
						GameObject openEff = GameObject.Instantiate(AssetsManager.instance.LoadAsset<GameObject>(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).openEffectID), m_cCharGameObjectControl.GetCharObject(m_lstCharacterIDs[m_iSelectedIndex]).transform.position, Quaternion.identity);
						GameObject.Destroy(openEff, m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).openEffectDuration);
					}
					animate.Play("ReadyRun");
				}
				// After a further openDelay the entity models return and the open models hide.
				if (!opModel && f >= (aHelper.CharacterAnimationTime + m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).openDelay))
				{
					for(int i = 0; i < m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).EntityModels.Length; i ++)
						m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).EntityModels[i].SetActive(true);
					for(int i = 0; i < m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).OpenModels.Length; i ++)
						m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).OpenModels[i].SetActive(false);
					opModel = true;
				}
			}).DoDirectly((f) =>
			              {
				m_cCharGameObjectControl.SetCharEquipState(m_lstCharacterIDs[m_iSelectedIndex], true);
				UIManager.instance.ShowDialog((ushort)DialogType.eDialogType_IngameUI);
				GameManager.instance.StartRun();
			});
		}

		public void StartInfinityGameRun()
		{
			// GameManager is given the selected model before the intro starts; CheckCanStart
			// reports whether that selection is non-empty and owned.
			GameManager.instance.Init(m_cCharGameObjectControl.GetCharObject(m_lstCharacterIDs[m_iSelectedIndex]));
			this.StartRunAnimation(90103);
		}

		/// <summary>
		/// False for an empty pedestal slot or a character the player does not own.
		/// </summary>
		public bool CheckCanStart()
		{
			if (m_lstCharacterIDs[m_iSelectedIndex] == 0)
				return false;
			else if (!PlayerManager.instance.CheckCharacter(m_lstCharacterIDs[m_iSelectedIndex]))
				return false;
			return true;
		}
		public void StartSceneGameRun(uint sceneID)
		{
			// Setting the guide state here means later Init calls enable touch directly.
			if (!PlayerManager.instance.pGuide.CheckGuideState(eGameGuideEntrance.eGameGuideEntrance_FirstEnterGame))
			{
				PlayerManager.instance.pGuide.SetGuideState(eGameGuideEntrance.eGameGuideEntrance_FirstEnterGame);
			}

			GameManager.instance.Init(m_cCharGameObjectControl.GetCharObject(m_lstCharacterIDs[m_iSelectedIndex]), sceneID);
			this.StartRunAnimation(90101);
		}

		/// <summary>
		/// Undoes the run intro: the cameras swap back and the character returns to pedestal
		/// m_iEffIndex with identity rotation and zero local position.
		/// </summary>
		public void ResetMainScene()
		{
			m_bNeedUpdate = true;
			SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), true);
			SetRunLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]), false);
			m_objCamera.SetActive(true);
			m_transMainCamera.gameObject.SetActive(false);
			m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[m_iSelectedIndex]).FlyPartAnimate.gameObject.SetActive(false);
			Animation animate = m_cCharGameObjectControl.GetAnimation(m_lstCharacterIDs[m_iSelectedIndex]);
			m_cCharGameObjectControl.GetCharObject(m_lstCharacterIDs[m_iSelectedIndex]).SetActive(true);
			Transform cTrans = m_cCharGameObjectControl.GetCharObject(m_lstCharacterIDs[m_iSelectedIndex]).transform;
			cTrans.SetParent(m_cMainHelper.positions[m_iEffIndex].transform);
			cTrans.rotation = Quaternion.identity;
			cTrans.localPosition = Vector3.zero;
			animate.Play("Idle");
			EnableTouch();
			SoundManager.instance.PlayBGSound(90102);
		}
		
		/// <summary>
		/// Written by SetCharacterToExtraPostion, read by ResetCharacterPostion, OnCharacterRotate
		/// and ShowClickAnimation.
		/// </summary>
		private Vector3 m_v3CachedPos;
		private int m_iCachedIndex;
		private int m_iCachedDiskIndex;
		/// <summary>
		/// The pedestal is found from the list index's offset to the selection. Example: index 3,
		/// selected 1, eff 2 gives pedestal 4, whose old position is cached before the pedestal
		/// moves to ExtraModelPosition.
		/// </summary>
		public void SetCharacterToExtraPostion(int index)
		{
			EnableRotate();
			DisableTouch();
			if (m_objRenderCamera)
				m_objRenderCamera.SetActive(true);
			m_iCachedIndex = index;
			int iOff = index - m_iSelectedIndex;
			int iFinalIndex = RepeatIndex(m_cMainHelper.positions.Length, m_iEffIndex + iOff);
			m_iCachedDiskIndex = iFinalIndex;
			m_v3CachedPos = m_cMainHelper.positions[iFinalIndex].transform.position;
			m_cMainHelper.positions[iFinalIndex].gameObject.SetActive(true);
			m_cMainHelper.positions[iFinalIndex].transform.position = m_cMainHelper.ExtraModelPosition.position;
			m_cMainHelper.positions[iFinalIndex].glowEffect.SetActive(true);
			
			SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[index]), true);
			CharacterExtraPosEffect(index, true);
		}

		/// <summary>
		/// Does nothing for unowned characters. Showing swaps in the show models, and a timer calls
		/// this again with false after showDuration to swap back.
		/// </summary>
		void CharacterExtraPosEffect(int index, bool show)
		{
			if (!PlayerManager.instance.CheckCharacter(m_lstCharacterIDs[index]))
				return;
			for(int i = 0; i < m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[index]).ShowModels.Length; i ++)
				m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[index]).ShowModels[i].SetActive(show);
			for(int i = 0; i < m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[index]).EntityModels.Length; i ++)
				m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[index]).EntityModels[i].SetActive(!show);
			
			if (show)
			{
				Timer.instance.CreateTimer(false).OneShot(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[index]).showDuration, (f) =>
				                          {
					CharacterExtraPosEffect(index, false);
				});
			}
		}

		/// <summary>
		/// Pass the same index as the preceding SetCharacterToExtraPostion, because the position
		/// restored is the one cached there. The selected character keeps its glow and lights.
		/// </summary>
		public void ResetCharacterPostion(int index)
		{
			DisableRotate();
			EnableTouch();
			if (m_objRenderCamera)
				m_objRenderCamera.SetActive(false);
			int iOff = index - m_iSelectedIndex;
			int iFinalIndex = RepeatIndex(m_cMainHelper.positions.Length, m_iEffIndex + iOff);
			m_cMainHelper.positions[iFinalIndex].gameObject.SetActive(false);
			m_cMainHelper.positions[iFinalIndex].transform.position = m_v3CachedPos;
			// The restored rotation also drops any spin added by OnCharacterRotate.
			m_cMainHelper.positions[iFinalIndex].transform.rotation = Quaternion.Euler(270, 0, 0);
			if (index != m_iSelectedIndex)
			{
				SetSelectedLightState(m_cCharGameObjectControl.GetCharHelper(m_lstCharacterIDs[index]), false);
				m_cMainHelper.positions[iFinalIndex].glowEffect.SetActive(false);
			}
			CharacterExtraPosEffect(index, false);
		}

		public void HideAllModels()
		{
			foreach(MainSceneRotateHelper helper in m_cMainHelper.positions)
				helper.gameObject.SetActive(false);
		}

		public void ShowAllModels()
		{
			foreach(MainSceneRotateHelper helper in m_cMainHelper.positions)
				helper.gameObject.SetActive(true);
		}

		public void OnCharacterRotate(float pos)
		{
			// Spins the cached pedestal about its local z by half the input, in the opposite
			// direction.
			m_cMainHelper.positions[m_iCachedDiskIndex].transform.Rotate(0, 0, -pos * 0.5f);
		}

		public void ShowClickAnimation()
		{
			// Switches to UIStand only while Idle is playing.
			Animation ani = m_cCharGameObjectControl.GetAnimation(m_lstCharacterIDs[m_iCachedIndex]);
			if (ani && ani.IsPlaying("Idle"))
				ani.Play("UIStand");
		}

		/// <summary>
		/// Any character whose animation has stopped is put back on Idle, so clips that end fall
		/// back to the idle loop.
		/// </summary>
		void OnUpdate()
		{
			if (!m_bNeedUpdate)
				return;
			for (int i = 0; i < m_lstCharacterIDs.Count; i ++)
			{
				Animation ani = m_cCharGameObjectControl.GetAnimation(m_lstCharacterIDs[i]);
				if (!ani)
					continue;
				if (!ani.isPlaying)
					ani.Play("Idle");
			}
		}
	}
}
