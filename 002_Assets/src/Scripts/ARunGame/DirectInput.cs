/*
 * Implements IPlayerInput by forwarding every query to the InputManager singleton; the attack
 * click comes from GetAttackDown.
 */
namespace ARunGame
{
	class DirectInput : IPlayerInput
	{
		public DirectInput()
		{

		}

		public bool GetJumpClick()
		{
			return InputManager.instance.GetJumpClick();
		}

		public bool GetAttackClick()
		{
			return InputManager.instance.GetAttackDown();
		}

		public bool GetJumpDown()
		{
			return InputManager.instance.GetJumpDown();
		}

		public float GetXAxis()
		{
			return InputManager.instance.GetXAxis();
		}
	}
}
