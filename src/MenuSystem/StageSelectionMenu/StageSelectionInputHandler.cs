/*
 * Turns menu buttons and d-pad axes into calls on the controller given to Setup, which must run
 * before HandleInput is first called. A press moves the selection one step at once. Holding a
 * direction waits half a second and then repeats the step about every 0.15 seconds. Both paths
 * move in one direction per frame, preferring up, then down, then left, then right.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.StageSelectionMenu
{
    /// <summary>
    /// Turns menu input into stage grid moves: one step on press, then auto-repeat while held;
    /// back returns to the weapon selection.
    /// </summary>
    public class StageSelectionInputHandler : MonoBehaviour
    {
        /// <summary>
        /// Set only by Setup; input arriving before Setup dereferences null.
        /// </summary>
        private StageSelectionMenuController _controller;

        /// <summary>
        /// Seconds a direction has been held, counting up to the 0.5 s wait before repeats.
        /// </summary>
        private float _firstAxisInputDelay;
        /// <summary>
        /// Seconds since the last repeated step; at 0.15 a step fires and it returns to zero.
        /// </summary>
        private float _currentAxisInputDelay;

        public void Setup(StageSelectionMenuController controller)
        {
            _controller = controller;
        }

        public void HandleInput()
        {
            // The hold timer starts on the press frame too, so a press gives one step now and no
            // more until the wait ends.
            ProcessNormalInput();
            ProcessHoldDownInput();
        }

        private void ProcessNormalInput()
        {
            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                // Interact, Back and a move are checked independently, so all three can fire on
                // the same frame.
                _controller.OnConfirmSelectedButton();
            }

            if (InputMapper.Instance.GetButtonDown("Back"))
            {
                _controller.OnClickBackToWeaponSelectionButton();
            }

            // Positive vertical counts as up and negative horizontal as left, the same as the
            // buttons.
            float vInput = InputMapper.Instance.GetAxisDown("VerticalDpad");
            float hInput = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            bool isUpPress = InputMapper.Instance.GetButtonDown("Up") || vInput > 0f;
            bool isDownPress = InputMapper.Instance.GetButtonDown("Down") || vInput < 0f;
            bool isLeftPress = InputMapper.Instance.GetButtonDown("Left") || hInput < 0f;
            bool isRightPress = InputMapper.Instance.GetButtonDown("Right") || hInput > 0f;

            // Pressing up and right together sends only OnVertical(-1).
            if (isUpPress)
            {
                _controller.OnVertical(-1);
            }
            else if (isDownPress)
            {
                _controller.OnVertical(1);
            }
            else if (isLeftPress)
            {
                _controller.OnHorizontal(-1);
            }
            else if (isRightPress)
            {
                _controller.OnHorizontal(1);
            }
        }

        private void ProcessHoldDownInput()
        {
            float vInput = InputMapper.Instance.GetAxisRaw("VerticalDpad");
            float hInput = InputMapper.Instance.GetAxisRaw("HorizontalDpad");

            bool isUpPress = InputMapper.Instance.GetButton("Up") || vInput > 0f;
            bool isDownPress = InputMapper.Instance.GetButton("Down") || vInput < 0f;
            bool isLeftPress = InputMapper.Instance.GetButton("Left") || hInput < 0f;
            bool isRightPress = InputMapper.Instance.GetButton("Right") || hInput > 0f;

            if (isUpPress || isDownPress || isLeftPress || isRightPress)
            {
                // At 60 fps this returns for about 30 frames of holding.
                if (_firstAxisInputDelay < .5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                    return;
                }

                // After that wait, each repeated step takes about 9 more frames at 60 fps.
                if (_currentAxisInputDelay < .15f)
                {
                    _currentAxisInputDelay += Time.deltaTime;
                    return;
                }

                _currentAxisInputDelay = 0f;

                if (isUpPress)
                {
                    _controller.OnVertical(-1);
                }
                else if (isDownPress)
                {
                    _controller.OnVertical(1);
                }
                else if (isLeftPress)
                {
                    _controller.OnHorizontal(-1);
                }
                else
                {
                    _controller.OnHorizontal(1);
                }
            }
            else
            {
                // Letting go of every direction restarts the half-second wait for the next hold.
                _firstAxisInputDelay = 0f;
            }
        }
    }
}
