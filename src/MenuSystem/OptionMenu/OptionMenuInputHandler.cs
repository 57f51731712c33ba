/*
 * Turns keyboard and pad input into calls on OptionMenuController, which runs it from Update each
 * frame while its input is unlocked. ProcessNormalInput handles fresh presses.
 * ProcessHoldDownInput adds auto-repeat for held directions, which starts after a 0.5 s hold and
 * then fires about every 0.15 s. Both use unscaled time, so the repeat still works while the game
 * is paused.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.OptionMenu
{
    public class OptionMenuInputHandler : MonoBehaviour
    {
        private OptionMenuController _optionMenuController;

        /// <summary>
        /// Time the current hold has lasted before auto-repeat starts; it resets when all
        /// directions are released.
        /// </summary>
        private float _firstAxisInputDelay = 0f;
        /// <summary>
        /// Time since the last repeated step; it is not cleared on release, so a partial count
        /// carries over to the next hold.
        /// </summary>
        private float _currentAxisInputDelay = 0f;

        public void Setup(OptionMenuController controller)
        {
            _optionMenuController = controller;
        }

        public void HandleInput()
        {
            ProcessNormalInput();
            ProcessHoldDownInput();
        }

        private void ProcessNormalInput()
        {
            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _optionMenuController.OnConfirmSelectedButton();
            }

            if (InputMapper.Instance.GetButtonDown("Back"))
            {
                _optionMenuController.OnClickMainButton();
            }

            // GetAxisDown is compared against zero, so only the sign of the axis matters.
            float verticalAxisValue = InputMapper.Instance.GetAxisDown("VerticalDpad");
            float horizontalAxisValue = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            bool isInteractUpPressed = InputMapper.Instance.GetButtonDown("Up") || verticalAxisValue > 0;
            bool isInteractDownPressed = InputMapper.Instance.GetButtonDown("Down") || verticalAxisValue < 0;
            bool isInteractLeftPressed = InputMapper.Instance.GetButtonDown("Left") || horizontalAxisValue < 0;
            bool isInteractRightPressed = InputMapper.Instance.GetButtonDown("Right") || horizontalAxisValue > 0;

            // At most one direction acts per frame, checked in the order up, down, left, right.
            if (isInteractUpPressed)
            {
                _optionMenuController.OnVertical(-1);
                return;
            }

            if (isInteractDownPressed)
            {
                _optionMenuController.OnVertical(1);
                return;
            }

            if (isInteractLeftPressed)
            {
                _optionMenuController.OnHorizontal(-1);
                return;
            }

            if (isInteractRightPressed)
            {
                _optionMenuController.OnHorizontal(1);
            }
        }

        /// <summary>
        /// The frame a direction is first pressed is also seen here as held, but it only adds to
        /// the delay. For example, holding down moves once at the press, then again about 0.65 s
        /// later (0.5 s of wait plus 0.15 s), and then about every 0.15 s.
        /// </summary>
        private void ProcessHoldDownInput()
        {
            float verticalAxisValue = InputMapper.Instance.GetAxisRaw("VerticalDpad");
            float horizontalAxisValue = InputMapper.Instance.GetAxisRaw("HorizontalDpad");

            bool isInteractUpPressed = InputMapper.Instance.GetButton("Up") || verticalAxisValue > 0;
            bool isInteractDownPressed = InputMapper.Instance.GetButton("Down") || verticalAxisValue < 0;
            bool isInteractLeftPressed = InputMapper.Instance.GetButton("Left") || horizontalAxisValue < 0;
            bool isInteractRightPressed = InputMapper.Instance.GetButton("Right") || horizontalAxisValue > 0;

            if (isInteractDownPressed || isInteractUpPressed | isInteractLeftPressed | isInteractRightPressed)
            {
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.unscaledDeltaTime;
                    return;
                }

                if (_currentAxisInputDelay < 0.15f)
                {
                    _currentAxisInputDelay += Time.unscaledDeltaTime;
                    return;
                }

                _currentAxisInputDelay = 0;

                if (isInteractUpPressed)
                {
                    _optionMenuController.OnVertical(-1);
                    return;
                }

                if (isInteractDownPressed)
                {
                    _optionMenuController.OnVertical(1);
                    return;
                }

                if (isInteractLeftPressed)
                {
                    _optionMenuController.OnHorizontal(-1);
                    return;
                }

                // Reached only when right is the sole direction held, because the branches above
                // return.
                _optionMenuController.OnHorizontal(1);
            }
            else
            {
                _firstAxisInputDelay = 0;
            }
        }
    }
}
