/*
 * Turns InputMapper presses into calls on a BlacksmithController: building changes, vertical
 * moves, tab toggles, confirm and back. HandleInput is meant to run once per frame after Setup,
 * because the hold-down repeat adds up Time.deltaTime across calls. A first press of up or down
 * moves once through ProcessNormalInput. If the direction stays held, there is a wait of about 0.5
 * s, then vertical moves repeat roughly every 0.15 s.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    public class BlacksmithInputHandler : MonoBehaviour
    {
        private BlacksmithController _controller;

        /// <summary>
        /// Seconds the current vertical hold has lasted, growing until it reaches 0.5; it goes back
        /// to zero only when neither up nor down is held.
        /// </summary>
        private float _firstAxisInputDelay;
        /// <summary>
        /// Time since the last repeated move; cleared each time a repeat fires.
        /// </summary>
        private float _currentAxisInputDelay;

        public void Setup(BlacksmithController controller)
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
                _controller.OnClickChangeBuilding(-1);
            }

            if (InputMapper.Instance.GetButtonDown("ChangeBuildingRight"))
            {
                _controller.OnClickChangeBuilding(1);
            }

            float axisRawVertical = InputMapper.Instance.GetAxisDown("VerticalDpad");
            float axisRawHorizontal = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            // Up and Down are not exclusive: both checks run, so pressing both in one frame calls
            // OnVertical(-1) and then OnVertical(1).
            bool isPlayerPressUp = InputMapper.Instance.GetButtonDown("Up") || axisRawVertical > 0;
            bool isPlayerPressDown = InputMapper.Instance.GetButtonDown("Down") || axisRawVertical < 0;
            bool isPlayerPressChangeTabButton = axisRawHorizontal != 0;

            if (isPlayerPressUp)
            {
                _controller.OnVertical(-1);
            }

            if (isPlayerPressDown)
            {
                _controller.OnVertical(1);
            }

            // Any horizontal d-pad direction, or either the Left or Right button, toggles the tab;
            // which direction was pressed is ignored.
            if (InputMapper.Instance.GetButtonDown("Left") || InputMapper.Instance.GetButtonDown("Right") || isPlayerPressChangeTabButton)
            {
                _controller.OnToggleTabButton();
            }

            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _controller.OnConfirmSelectedButton();
            }

            if (InputMapper.Instance.GetButtonDown("Back"))
            {
                _controller.OnBackToTownClick();
            }
        }

        private void ProcessHoldDownInput()
        {
            float axisRawVertical = InputMapper.Instance.GetAxisRaw("VerticalDpad");

            bool isPlayerPressUp = InputMapper.Instance.GetButton("Up") || axisRawVertical > 0;
            bool isPlayerPressDown = InputMapper.Instance.GetButton("Down") || axisRawVertical < 0;

            if (isPlayerPressUp || isPlayerPressDown)
            {
                // Worked case: at 60 fps the first 30 or so held frames only add time, so nothing
                // repeats until about half a second after the press that ProcessNormalInput
                // already handled.
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                    return;
                }

                if (_currentAxisInputDelay < 0.15f)
                {
                    _currentAxisInputDelay += Time.deltaTime;
                    return;
                }

                _currentAxisInputDelay = 0;

                if (isPlayerPressUp)
                {
                    _controller.OnVertical(-1);
                    return;
                }

                _controller.OnVertical(1);
            }
            else
            {
                _firstAxisInputDelay = 0;
            }

        }
    }
}
