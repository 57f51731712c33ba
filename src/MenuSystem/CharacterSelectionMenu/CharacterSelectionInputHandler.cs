/*
 * Turns each frame's raw menu input into navigation and action calls on the character selection
 * controller. The controller calls Setup once, then calls HandleInput on every frame where menu
 * input is not locked. Each frame handles fresh presses first and then auto-repeat for held
 * directions, using two timers that persist across frames. Keys and D-pad axes are merged, so
 * either source drives the same moves.
 */
using UnityEngine;

namespace MenuSystem.CharacterSelectionMenu
{
    public class CharacterSelectionInputHandler : MonoBehaviour
    {
        private CharacterSelectionMenuController _controller;

        private bool _isLockInput;
        /// <summary>
        /// Seconds a direction has been held without a break. It must reach 0.5 before auto-repeat
        /// begins, and it drops back to zero when every direction is released.
        /// </summary>
        private float _firstAxisInputDelay = 0f;
        /// <summary>
        /// Time since the last auto-repeat step; a step fires once this reaches 0.15 seconds.
        /// </summary>
        private float _currentAxisInputDelay = 0f;

        public void Setup(CharacterSelectionMenuController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Press handling runs before hold handling, so a new press moves once immediately, and the
        /// hold timer starts counting on that same frame.
        /// </summary>
        public void HandleInput()
        {
            ProcessNormalInput();

            ProcessHoldDownInput();
        }

        private void ProcessNormalInput()
        {
            if (InputSystem.InputMapper.Instance.GetButtonDown("Interact"))
            {
                _controller.OnConfirmSelectedButton();
            }

            if (InputSystem.InputMapper.Instance.GetButtonDown("Back"))
            {
                _controller.OnClickMainButton();
            }

            float axisDpadVertical = InputSystem.InputMapper.Instance.GetAxisDown("VerticalDpad");
            float axisDpadHorizontal = InputSystem.InputMapper.Instance.GetAxisDown("HorizontalDpad");

            // A positive vertical D-pad value means up. Up lowers the index because the grid is
            // filled row by row.
            bool pressUp = InputSystem.InputMapper.Instance.GetButtonDown("Up") || axisDpadVertical > 0f;
            bool pressDown = InputSystem.InputMapper.Instance.GetButtonDown("Down") || axisDpadVertical < 0f;
            bool pressLeft = InputSystem.InputMapper.Instance.GetButtonDown("Left") || axisDpadHorizontal < 0f;
            bool pressRight = InputSystem.InputMapper.Instance.GetButtonDown("Right") || axisDpadHorizontal > 0f;

            // The else-if chain moves at most once per frame. When several directions are pressed
            // together, up wins over down, then left, then right.
            if (pressUp)
            {
                _controller.OnVertical(-1);
            }
            else if (pressDown)
            {
                _controller.OnVertical(1);
            }
            else if (pressLeft)
            {
                _controller.OnHorizontal(-1);
            }
            else if (pressRight)
            {
                _controller.OnHorizontal(1);
            }
        }

        private void ProcessHoldDownInput()
        {
            float axisDpadVertical = InputSystem.InputMapper.Instance.GetAxisRaw("VerticalDpad");
            float axisDpadHorizontal = InputSystem.InputMapper.Instance.GetAxisRaw("HorizontalDpad");

            bool pressUp = InputSystem.InputMapper.Instance.GetButton("Up") || axisDpadVertical > 0f;
            bool pressDown = InputSystem.InputMapper.Instance.GetButton("Down") || axisDpadVertical < 0f;
            bool pressLeft = InputSystem.InputMapper.Instance.GetButton("Left") || axisDpadHorizontal < 0f;
            bool pressRight = InputSystem.InputMapper.Instance.GetButton("Right") || axisDpadHorizontal > 0f;

            if (pressUp || pressDown || pressLeft || pressRight)
            {
                // Example at 60 frames per second: about 30 frames of holding pass before
                // repeating starts, and after that there is roughly one step every 0.15 seconds.
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                }
                else
                {
                    if (_currentAxisInputDelay < 0.15f)
                    {
                        _currentAxisInputDelay += Time.deltaTime;
                        // Returning here skips the step on this frame while the repeat timer
                        // builds up.
                        return;
                    }

                    _currentAxisInputDelay = 0f;
                    if (pressUp)
                    {
                        _controller.OnVertical(-1);
                    }
                    else if (pressDown)
                    {
                        _controller.OnVertical(1);
                    }
                    else if (pressLeft)
                    {
                        _controller.OnHorizontal(-1);
                    }
                    else
                    {
                        _controller.OnHorizontal(1);
                    }
                }
            }
            else
            {
                _firstAxisInputDelay = 0f;
            }
        }
    }
}
