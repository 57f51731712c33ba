/*
 * Reads horizontal menu input each frame for BuildingHubController: Interact confirms, Back
 * returns to the main menu, and Left, Right or the horizontal d-pad move the selection. A single
 * press moves at once. If the direction stays held, there is a wait of about 0.5 s, then moves
 * repeat roughly every 0.15 s using two delay fields that persist across frames. Setup must run
 * before HandleInput.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    public class BuildingHubInputHandler : MonoBehaviour
    {
        private BuildingHubController _controller;

        /// <summary>
        /// Time the current hold has lasted; it goes back to zero only when no horizontal direction
        /// is held.
        /// </summary>
        private float _firstAxisInputDelay;
        private float _currentAxisInputDelay;

        public void Setup(BuildingHubController controller)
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
            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _controller.OnConfirmSelectedButton();
            }

            if (InputMapper.Instance.GetButtonDown("Back"))
            {
                _controller.OnClickMainButton();
            }

            float axisRawHorizontal = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            bool isPlayerPressLeft = InputMapper.Instance.GetButtonDown("Left") || axisRawHorizontal < 0;
            bool isPlayerPressRight = InputMapper.Instance.GetButtonDown("Right") || axisRawHorizontal > 0;

            // Left wins when both directions register in one frame; the early return skips only
            // Right here, not the hold-down pass.
            if (isPlayerPressLeft)
            {
                _controller.OnHorizontal(-1);
                return;
            }

            if (isPlayerPressRight)
            {
                _controller.OnHorizontal(1);
            }
        }

        private void ProcessHoldDownInput()
        {
            float axisRawHorizontal = InputMapper.Instance.GetAxisRaw("HorizontalDpad");

            bool isPlayerPressLeft = InputMapper.Instance.GetButton("Left") || axisRawHorizontal < 0;
            bool isPlayerPressRight = InputMapper.Instance.GetButton("Right") || axisRawHorizontal > 0;

            if (isPlayerPressLeft || isPlayerPressRight)
            {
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

                // Each repeat clears this timer, so the next repeat needs another 0.15 s of held
                // frames.
                _currentAxisInputDelay = 0;

                if (isPlayerPressLeft)
                {
                    _controller.OnHorizontal(-1);
                    return;
                }

                _controller.OnHorizontal(1);
            }
            else
            {
                _firstAxisInputDelay = 0;
            }

        }
    }
}
