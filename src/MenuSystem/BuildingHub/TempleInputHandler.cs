/*
 * Turns menu input read through InputMapper into calls on a TempleController. Setup must store the
 * controller before HandleInput runs, because every action dereferences it. Each HandleInput call
 * first fires one-shot actions for presses registered that frame, then runs a hold-to-repeat pass
 * for vertical navigation. Only the two repeat timers persist between calls. They advance by
 * Time.deltaTime, so their delays are in seconds only when HandleInput runs once per frame.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.BuildingHub
{
	public class TempleInputHandler : MonoBehaviour
	{
		private TempleController _controller;

		// Normal input
		private const string NormalLeft       = "ChangeBuildingLeft";
		private const string NormalRight      = "ChangeBuildingRight";
		private const string DecreaseCorruption = "DeceaseCorruption";
		private const string IncreaseCorruption = "IncreaseCorruption";
		private const string AxisVectical     = "VerticalDpad";
		private const string AxisHorizontal   = "HorizontalDpad";
		private const string PressedUp        = "Up";
		private const string PressedDown      = "Down";
		private const string Left             = "Left";
		private const string Right            = "Right";
		private const string Confirm          = "Interact";
		private const string Cancel           = "Back";

		// Hold down
		private const float FirstAxisInputDelay = 0.5f;
		private const float AxisInputDelay      = 0.15f;
		
		/// <summary>
		/// The first timer stops growing once it reaches its delay and is zeroed on release. The
		/// repeat timer is never zeroed on release, so a leftover value can shorten the wait before
		/// the first repeat of the next hold.
		/// </summary>
		private float _firstAxisInputDelay;
		private float _currentAxisInputDelay;

		public void Setup(TempleController controller)
		{
			_controller = controller;
		}

		public void HandleInput()
		{
			ProcessNormalInput();
			ProcessHoldDownInput();
		}

		private void ProcessNormalInput()
		{
			bool normalLeft             = InputMapper.Instance.GetButtonDown(NormalLeft);
			bool normalRight            = InputMapper.Instance.GetButtonDown(NormalRight);
			bool decreaseCorruption     = InputMapper.Instance.GetButtonDown(DecreaseCorruption);
			bool increaseCorruption     = InputMapper.Instance.GetButtonDown(IncreaseCorruption);
			float horizontalAxisKeyboardInput  = InputMapper.Instance.GetAxisDown(AxisHorizontal);
			float verticalAxisKeyboardInput    = InputMapper.Instance.GetAxisDown(AxisVectical);

			// Down input
			bool pressedUpDown    = InputMapper.Instance.GetButtonDown(PressedUp) || verticalAxisKeyboardInput > 0f;
			bool pressedDownDown  = InputMapper.Instance.GetButtonDown(PressedDown) || verticalAxisKeyboardInput < 0f;
			bool pressedLeftRight = InputMapper.Instance.GetButtonDown(Left) || InputMapper.Instance.GetButtonDown(Right);
			
			// Left, Right and any nonzero horizontal axis all just toggle the tab, so direction is
			// ignored.
			bool pressedLeftRightAxis = horizontalAxisKeyboardInput != 0f;
			
			bool confirmSelectedButton = InputMapper.Instance.GetButtonDown(Confirm);
			bool backToTown			   = InputMapper.Instance.GetButtonDown(Cancel);

			// The checks are independent, so several actions, even up and down together, can fire
			// in one frame in the order written.
			if (normalLeft)
			{
				_controller.OnClickLeftRightArrow(-1);
			}
			if (normalRight)
			{
				_controller.OnClickLeftRightArrow(1);
			}
			if (decreaseCorruption)
			{
				_controller.OnClickDecreaseCorruption();
			}
			if (increaseCorruption)
			{
				_controller.OnClickIncreaseCorruption();
			}
			if (pressedUpDown)
			{
				_controller.OnVertical(-1);
			}
			if (pressedDownDown)
			{
				_controller.OnVertical(1);
			}
			if (pressedLeftRight || pressedLeftRightAxis)
			{
				_controller.OnToggleTabButton();
			}
			if (confirmSelectedButton)
			{
				_controller.OnConfirmSelectedButton();
			}
			if (backToTown)
			{
				_controller.OnBackToTownClick();
			}
		}

		private void ProcessHoldDownInput()
		{
			float verticalAxisKeyboardInput    = InputMapper.Instance.GetAxisRaw(AxisVectical);

			// Hold input
			bool pressedUpHold   = InputMapper.Instance.GetButton(PressedUp) || verticalAxisKeyboardInput > 0f;
			bool pressedDownHold = InputMapper.Instance.GetButton(PressedDown) || verticalAxisKeyboardInput < 0f;

			if (!(pressedUpHold || pressedDownHold))
			{
				_firstAxisInputDelay = 0;
			}
			else
			{
				if (_firstAxisInputDelay < FirstAxisInputDelay)
				{
					_firstAxisInputDelay += Time.deltaTime;
				}
				else
				{
					if (_currentAxisInputDelay < AxisInputDelay)
					{
						_currentAxisInputDelay += Time.deltaTime;
					}
					else
					{
						_currentAxisInputDelay = 0f;
						// When up and down are both held, up wins, and the return skips down.
						if (pressedUpHold)
						{
							_controller.OnVertical(-1);
							return;
						}
						_controller.OnVertical(1);
					}
				}
			}
		}
	}
}
