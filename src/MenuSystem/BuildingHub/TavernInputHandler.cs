/*
 * Turns each call's input into calls on a TavernController: single presses switch buildings, move
 * the vertical selection, toggle tabs, confirm or go back, and holding up or down repeats vertical
 * moves. Setup must supply the controller before HandleInput runs, since every input path calls
 * it. The hold timers add Time.deltaTime on each call, so repeat timing assumes one call per
 * frame.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    public class TavernInputHandler : MonoBehaviour
    {
        private TavernController _controller;
        /// <summary>
        /// Seconds the current up/down hold has lasted, counted until it reaches 0.5 and reset
        /// whenever neither direction is held.
        /// </summary>
        private float _firstAxisInputDelay;
        /// <summary>
        /// Seconds since the last repeated step; it is not reset on release, so a partly elapsed
        /// interval carries into the next hold.
        /// </summary>
        private float _currentAxisInputDelay;

        public void Setup(TavernController controller)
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
            if (InputMapper.Instance.GetButtonDown("ChangeBuildingLeft"))
            {
                _controller.OnClickLeftRightArrow(-1);
            }
            if (InputMapper.Instance.GetButtonDown("ChangeBuildingRight"))
            {
                _controller.OnClickLeftRightArrow(1);
            }

            var verticalInputDpad = InputMapper.Instance.GetAxisDown("VerticalDpad");
            var horizontalInputDpad = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            var input_Vertical_Up = InputMapper.Instance.GetButtonDown("Up") || verticalInputDpad > 0;
            var input_Vertical_Down = InputMapper.Instance.GetButtonDown("Down") || verticalInputDpad < 0;
            var input_Horizontal = horizontalInputDpad != 0;

            if (input_Vertical_Up)
            {
                // Up passes -1 and down passes 1, the same signs the hold-repeat path uses.
                _controller.OnVertical(-1);
            }
            if (input_Vertical_Down)
            {
                _controller.OnVertical(1);
            }
            // Left and right both call the same toggle, so either direction switches the tab.
            if (InputMapper.Instance.GetButtonDown("Left") || InputMapper.Instance.GetButtonDown("Right") || input_Horizontal)
            {
                _controller.OnToggleTabButton();
            }
            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _controller.OnConfirmSelectedButton();
            }
            if (InputMapper.Instance.GetButtonDown("Back")) //뒤로가기
            {
                _controller.OnBackToTownClick();
            }
        }


        private void ProcessHoldDownInput()
        {
            var verticalInputDpad = InputMapper.Instance.GetAxisRaw("VerticalDpad");

            var input_Vertical_Up = InputMapper.Instance.GetButton("Up") || verticalInputDpad > 0;
            var input_Vertical_Down = InputMapper.Instance.GetButton("Down") || verticalInputDpad < 0;

            // At 60 fps the press itself moves once in ProcessNormalInput, the first repeat comes
            // after about 0.65 s of holding, then one step roughly every 0.15 s plus a frame.
            if (input_Vertical_Up || input_Vertical_Down)
            {
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                }
                else
                {
                    if (_currentAxisInputDelay < 0.15f)
                    {
                        _currentAxisInputDelay += Time.deltaTime;
                    }
                    else
                    {
                        _currentAxisInputDelay = 0;

                        // When both directions are held, up wins.
                        if (input_Vertical_Up)
                        {
                            _controller.OnVertical(-1);
                        }
                        else
                        {
                            _controller.OnVertical(1);
                        }
                    }
                }
            }
            else
            {
                _firstAxisInputDelay = 0;
            }
        }
    }
}
