/*
 * Turns each frame's player input into marketplace menu actions on a MarketplaceController, so
 * Setup must supply the controller before HandleInput runs. HandleInput handles single presses
 * first, then held up/down input with auto-repeat. A held direction steps once on the press, then
 * again after the repeat delay. The two delay fields carry that timing across frames.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    public class MarketplaceInputHandler : MonoBehaviour
    {
        MarketplaceController _controller;
        /// <summary>
        /// Seconds up or down has been held, counted to 0.5 before repeating starts; reset once
        /// neither is held.
        /// </summary>
        float _firstAxisInputDelay;
        /// <summary>
        /// Seconds since the last repeated step; a step fires once this reaches 0.15.
        /// </summary>
        float _currentAxisInputDelay;

        public void Setup(MarketplaceController controller)
        {
            this._controller = controller;
        }

        public void HandleInput()
        {
            ProcessNormalInput();
            ProcessHoldDownInput();
        }

        void ProcessNormalInput()
        {
            if (InputMapper.Instance.GetButtonDown("ChangeBuildingLeft"))
                _controller.OnClickLeftRightArrow(-1);

            if (InputMapper.Instance.GetButtonDown("ChangeBuildingRight"))
                _controller.OnClickLeftRightArrow(1);

            float axisDpad = InputMapper.Instance.GetAxisDown("VerticalDpad");
            float axisDpadHor = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            var isUp = InputMapper.Instance.GetButtonDown("Up") || axisDpad > 0;
            var isDown = InputMapper.Instance.GetButtonDown("Down") || axisDpad < 0;
            // Any nonzero horizontal D-pad value toggles the tab, so left and right act alike.
            var isTab =  axisDpadHor != 0;

            if (isUp)
                _controller.OnVertical(-1);

            if (isDown)
                _controller.OnVertical(1);

            if ((InputMapper.Instance.GetButtonDown("Left") || InputMapper.Instance.GetButtonDown("Right")) || isTab)
                _controller.OnToggleTabButton();

            if (InputMapper.Instance.GetButtonDown("Interact"))
                _controller.OnConfirmSelectedButton();

            if (InputMapper.Instance.GetButtonDown("Back"))
                _controller.OnBackToTownClick();
        }

        void ProcessHoldDownInput()
        {
            float stickY = InputMapper.Instance.GetAxisRaw("VerticalDpad");

            var isUpHold = InputMapper.Instance.GetButton("Up") || stickY > 0;
            var isDownHold = InputMapper.Instance.GetButton("Down") || stickY < 0;

            if (isUpHold || isDownHold)
            {
                // Example: while Up is held, about 0.5 s accumulates, then a step fires roughly
                // every 0.15 s plus one frame, since the firing frame adds no time.
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                }
                else if (_currentAxisInputDelay < 0.15f)
                {
                    _currentAxisInputDelay += Time.deltaTime;
                }
                else
                {
                    _currentAxisInputDelay = 0;

                    // When both directions are held, up wins.
                    if (isUpHold)
                        _controller.OnVertical(-1);
                    else
                        _controller.OnVertical(1);
                }
            }
            else
                _firstAxisInputDelay = 0;
        }
    }
}
