/*
 * Singleton input state shared by on-screen buttons and game code. Setters record button state.
 * OnUpdate, hooked to SupportBehaviour by Init, eases the horizontal axis toward its target and
 * clears the one-frame click flags. GetXAxis returns the eased value, not the raw target.
 */
using U3DTools.Utility;
using UnityEngine;

namespace ARunGame
{
	public class InputManager
	{
		//--------------------------------------member variables---------------------------------

		static InputManager m_instance = null;
		bool m_bInited = false;

		/// <summary>
		/// Axis change per second; going from 0 to a target of 1 takes 0.2 s, i.e. 0.1 per frame at
		/// deltaTime 0.02.
		/// </summary>
		const float XAxis_Speed = 5.0f;
		/// <summary>
		/// 当前水平控制量
		/// </summary>
		private float m_fXAxis;

		/// <summary>
		/// 水平控制量目标值
		/// </summary>
		private float m_fXAxisTarget;

		private bool m_bJumpDown;
		private bool m_bJumpClick;
		private bool m_bAttackClick;
		private GameObject m_objInputModule;


		//--------------------------------------member methods--------------------------------


		private InputManager()
		{
			m_fXAxis = 0;
			m_bJumpDown = false;
			m_bJumpClick = false;
			m_bAttackClick = false;
		}

		public void OnUpdate()
		{
			if (m_fXAxisTarget > m_fXAxis)
			{
				m_fXAxis += XAxis_Speed * Time.deltaTime;
				if (m_fXAxis > m_fXAxisTarget)
					m_fXAxis = m_fXAxisTarget;
			}
			else if (m_fXAxisTarget < m_fXAxis)
			{
				m_fXAxis -= XAxis_Speed * Time.deltaTime;
				if (m_fXAxis < m_fXAxisTarget)
					m_fXAxis = m_fXAxisTarget;
			}
			// Click flags last until this handler runs. When Init is first reached through
			// GameManager's constructor, GameManager's handler was subscribed earlier and runs
			// first, so it can read a click before it is cleared.
			if (m_bJumpClick)
				m_bJumpClick = false;
			if (m_bAttackClick)
				m_bAttackClick = false;
		}		

		public void Init()
		{
			// The guard keeps repeated Init calls from subscribing twice or creating a second
			// button module.
			if (m_bInited == true)
				return;
			m_bInited = true;
			SupportBehaviour.instance.m_deleOnUpdate
				+= new SupportBehaviour.UpdateDelegate(OnUpdate);
			m_objInputModule = 
				GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("InputModule/InputModule_Btn"));
		}

		public void Dispose()
		{
			// Removing a new delegate for the same method unsubscribes the existing one; m_bInited
			// is reset so Init can hook up again.
			SupportBehaviour.instance.m_deleOnUpdate
				-= new SupportBehaviour.UpdateDelegate(OnUpdate);
			GameObject.Destroy(m_objInputModule);
			m_bInited = false;
		}

		//设置水平控制量
		public void SetXAxis(float f)
		{
			m_fXAxisTarget = f;
		}
		
		//获取水平控制量
		public float GetXAxis()
		{
			return m_fXAxis;
		}

		//设置跳跃状态
		public void SetJumpBtn(bool b)
		{
			m_bJumpDown = b;
		}

		public bool GetJumpDown()
		{
			return m_bJumpDown;
		}

		public bool GetJumpClick()
		{
			return m_bJumpClick;
		}
		
		public void OnJumpClick()
		{
			m_bJumpClick = true;
		}

		public void OnAttackClick()
		{
			m_bAttackClick = true;
		}

		public bool GetAttackDown()
		{
			return m_bAttackClick;
		}

		//---------------------------------------member properties--------------------------------------

		//instance property of this class
		public static InputManager instance
		{
			get
			{
				if (m_instance == null)
					m_instance = new InputManager();
				return m_instance;
			}
		}
	}
}
