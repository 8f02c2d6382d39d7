/*
 * Keeps character display models by id and controls how they look. InitChar registers a helper and
 * caches its child Animation. RefreshCharEquip rebuilds the weapon models on both hand dummies,
 * SetCharEquipState shows or hides them, and the lock methods swap between entity models and black
 * models. The weapon model and hand come from PlayerManager and StaticDataManager equipment data
 * when the character is owned and has an equip; otherwise the defaults are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using U3DTools.Assets;

namespace ARunGame
{
    public class CharGameObjectControl
    {
        /// <summary>
        /// Fallback weapon model and hand, used when the character is not owned or its equip id is
        /// 0.
        /// </summary>
        public const uint DEFAULT_EQUIP_MODEL = 5501001;
        public const eEquipDefaultHand DEFAULT_HAND = eEquipDefaultHand.eEquipDefaultHand_Right;
        /// <summary>
        /// Dictionary.Add throws if the id is already registered. The cached Animation is the first
        /// one found among the children and may be null.
        /// </summary>
        public void InitChar(uint id, CharacterControlHelper cHelper)
        {
            m_dicChars.Add(id, cHelper);
            Animation animation = cHelper.transform.GetComponentInChildren<Animation>();
            m_dicAnimations.Add(id, animation);
        }

        public Animation GetAnimation(uint id)
        {
            if (!m_dicAnimations.ContainsKey(id))
                return null;
            return m_dicAnimations[id];
        }

        public GameObject GetCharObject(uint id)
        {
            if (!m_dicChars.ContainsKey(id))
                return null;
            return m_dicChars[id].gameObject;
        }

        public CharacterControlHelper GetCharHelper(uint id)
        {
            if (!m_dicChars.ContainsKey(id))
                return null;
            return m_dicChars[id];
        }


        /// <summary>
        /// Returns false for unknown ids. Otherwise destroys the old weapon children on both
        /// dummies, puts a copy of the model on each, and deactivates the copy on the unused hand,
        /// so Both keeps both copies visible.
        /// </summary>
        public bool RefreshCharEquip(uint id)
        {
            if (!m_dicChars.ContainsKey(id))
                return false;
			uint equipModelID = DEFAULT_EQUIP_MODEL;
			eEquipDefaultHand equipHand = eEquipDefaultHand.eEquipDefaultHand_Right;
			if (PlayerManager.instance.CheckCharacter(id)) {
				uint equipID = PlayerManager.instance.GetCharacter(id).GetEquip ();
				if (equipID != 0) {
					SingleEquipData equipData = StaticDataManager.instance.equipData.GetValue (equipID);
					equipModelID = equipData.Model;
					equipHand = equipData.EquipDefaultHand;
				}
			}
            CharacterControlHelper model = GetCharHelper(id);
			// Object.Destroy is deferred to the end of the frame, so childCount stays stable
			// during these loops.
			for (int i = 0; i < model.WeaponDummy_L.childCount; ++i)
				GameObject.Destroy (model.WeaponDummy_L.GetChild (i).gameObject);
			for (int i = 0; i < model.WeaponDummy_R.childCount; ++i)
				GameObject.Destroy (model.WeaponDummy_R.GetChild (i).gameObject);
			var equipL = GameObject.Instantiate (AssetsManager.instance.LoadAsset<GameObject> (equipModelID));
			var equipR = GameObject.Instantiate (AssetsManager.instance.LoadAsset<GameObject> (equipModelID));
			// Passing false keeps the model's local transform relative to the dummy.
			equipL.transform.SetParent (model.WeaponDummy_L, false);
			equipR.transform.SetParent (model.WeaponDummy_R, false);
			if (equipHand == eEquipDefaultHand.eEquipDefaultHand_Left)
				equipR.SetActive (false);
			else if (equipHand == eEquipDefaultHand.eEquipDefaultHand_Right)
				equipL.SetActive (false);
            return true;
        }

		/// <summary>
		/// true activates weapon children only on the hand or hands the equipment names (Right by
		/// default); false hides both hands.
		/// </summary>
		public bool SetCharEquipState(uint id, bool State)
		{
			if (!m_dicChars.ContainsKey (id))
				return false;
			var model = m_dicChars [id];
			if (State) {
				eEquipDefaultHand equipHand = eEquipDefaultHand.eEquipDefaultHand_Right;
				if (PlayerManager.instance.CheckCharacter(id)) {
					uint equipID = PlayerManager.instance.GetCharacter(id).GetEquip ();
					if (equipID != 0) {
						SingleEquipData equipData = StaticDataManager.instance.equipData.GetValue (equipID);
						equipHand = equipData.EquipDefaultHand;
					}
				}
				if (equipHand == eEquipDefaultHand.eEquipDefaultHand_Left || equipHand == eEquipDefaultHand.eEquipDefaultHand_Both) {
					for (int i = 0; i < model.WeaponDummy_L.childCount; ++i)
						model.WeaponDummy_L.GetChild (i).gameObject.SetActive (true);
				} 
				if (equipHand == eEquipDefaultHand.eEquipDefaultHand_Right || equipHand == eEquipDefaultHand.eEquipDefaultHand_Both) {
					for (int i = 0; i < model.WeaponDummy_R.childCount; ++i)
						model.WeaponDummy_R.GetChild (i).gameObject.SetActive (true);
				}
			} else {
				for (int i = 0; i < model.WeaponDummy_L.childCount; ++i)
					model.WeaponDummy_L.GetChild (i).gameObject.SetActive (false);
				for (int i = 0; i < model.WeaponDummy_R.childCount; ++i)
					model.WeaponDummy_R.GetChild (i).gameObject.SetActive (false);
			}
			return true;
		}

        /// <summary>
        /// Shows the black models in place of the entity models; unknown ids are ignored.
        /// </summary>
        public void LockCharacter(uint id)
        {
            if (!m_dicChars.ContainsKey(id))
                return;
            for (int i = 0; i < m_dicChars[id].EntityModels.Length; i++)
                m_dicChars[id].EntityModels[i].SetActive(false);
            for (int i = 0; i < m_dicChars[id].BlackModels.Length; i++)
                m_dicChars[id].BlackModels[i].SetActive(true);
        }

        /// <summary>
        /// Without an IModelScanEffect among the children, unlocks at once and calls onOver.
        /// Otherwise the entity models appear now, and the black models are hidden, weapons shown
        /// and onOver called only when the scan effect finishes.
        /// </summary>
        public void UnLockCharacter(uint id, Action onOver)
        {
            if (!m_dicChars.ContainsKey(id))
                return;
            var charHelper = m_dicChars[id];
            var modelScaner = charHelper.GetComponentInChildren<IModelScanEffect>();
            if (modelScaner == null)
            {
                UnLockCharacter(id);
                if (onOver != null)
                    onOver();
                return;
            }

            for (int i = 0; i < charHelper.EntityModels.Length; i++)
                charHelper.EntityModels[i].SetActive(true);

            // The callback looks the id up again at the moment the effect ends.
            modelScaner.StartEffect(() => {
                for (int i = 0; i < m_dicChars[id].BlackModels.Length; i++)
                    m_dicChars[id].BlackModels[i].SetActive(false);
                SetCharEquipState(id, true);
                if (onOver != null)
                    onOver();
            });
        }

        /// <summary>
        /// Unlocks at once: entity models on, black models off, and weapons shown on the hand the
        /// equipment names.
        /// </summary>
        public void UnLockCharacter(uint id)
        {
            if (!m_dicChars.ContainsKey(id))
                return;
            var charHelper = m_dicChars[id];
            
            for (int i = 0; i < charHelper.EntityModels.Length; i++)
                charHelper.EntityModels[i].SetActive(true);

            for (int i = 0; i < charHelper.BlackModels.Length; i++)
                charHelper.BlackModels[i].SetActive(false);

            SetCharEquipState(id, true);
        }



        Dictionary<uint, CharacterControlHelper> m_dicChars = new Dictionary<uint, CharacterControlHelper>();
        Dictionary<uint, Animation> m_dicAnimations = new Dictionary<uint, Animation>();
    }
}
