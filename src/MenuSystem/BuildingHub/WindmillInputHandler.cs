/*
 * Polls InputMapper when the caller invokes HandleInput and turns the result into
 * WindmillController calls; Setup must provide the controller first. Single presses change the
 * building, step the value up or down, toggle the tab, confirm, or go back. Holding up or down
 * repeats the step after a delay, and the step grows the longer the input is held. The timers that
 * control repeating are kept between calls.
 */
using InputSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace MenuSystem.BuildingHub
{
    public class WindmillInputHandler : MonoBehaviour
    {
        private WindmillController _controller;
        private float _firstAxisInputDelay;
        private float _holdDuration;
        private float _currentAxisInputDelay;

        public void Setup(WindmillController controller)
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
            //Next/Prev
            if (InputMapper.Instance.GetButtonDown("ChangeBuildingLeft"))
                _controller.OnClickLeftRightArrow(-1);
            if (InputMapper.Instance.GetButtonDown("ChangeBuildingRight"))
                _controller.OnClickLeftRightArrow(1);

            //Adjust up/down
            float verticalDpadPressed = InputMapper.Instance.GetAxisDown("VerticalDpad");
            float horizontalDpadPressed = InputMapper.Instance.GetAxisDown("HorizontalDpad");
            bool isInputUp = InputMapper.Instance.GetButtonDown("Up") || verticalDpadPressed > 0;
            bool isInputDown = InputMapper.Instance.GetButtonDown("Down") || verticalDpadPressed < 0;
            bool isToggleTab = horizontalDpadPressed != 0;
            // A fresh press moves exactly one step: up gives +1 and down gives −1.
            if (isInputUp) _controller.OnHorizontal(+1);
            if (isInputDown) _controller.OnHorizontal(-1);
            // Either horizontal direction just toggles the tab; which direction was pressed is
            // ignored.
            if (InputMapper.Instance.GetButtonDown("Left")
                || InputMapper.Instance.GetButtonDown("Right")
                || isToggleTab) _controller.OnToggleTabButton();

            if (InputMapper.Instance.GetButtonDown("Interact")) _controller.OnConfirmSelectedButton();
            if (InputMapper.Instance.GetButtonDown("Back")) _controller.OnBackToTownClick();
        }

        private void ProcessHoldDownInput()
        {
            //Adjust up/down
            float verticalDpadPressed = InputMapper.Instance.GetAxisRaw("VerticalDpad");
            bool isInputUp = InputMapper.Instance.GetButton("Up") || verticalDpadPressed > 0;
            bool isInputDown = InputMapper.Instance.GetButton("Down") || verticalDpadPressed < 0;

            if (isInputUp || isInputDown)
            {
                // Grows by 5 for every second held and later becomes the size of each repeat step.
                _holdDuration += Time.deltaTime * 5;
                // No repeats happen during the first 0.5 s of a hold; after that, a repeat fires
                // about every 0.15 s.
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
                // Roughly, the first repeat arrives about 0.65 s into the hold, when the duration
                // is 3.25, giving a step of 4. One second in, the step is 5. The step is capped at
                // 1000.
                int holdValue = Mathf.Clamp((int)Mathf.Ceil(_holdDuration), 1, 1000);
                // If up and down are both held, up wins.
                if (isInputUp)
                {
                    _controller.OnHorizontal(+holdValue);
                }
                else
                {
                    _controller.OnHorizontal(-holdValue);
                }
            }
            else
            {
                // Releasing resets the hold timers, but _currentAxisInputDelay keeps its value
                // into the next hold.
                _holdDuration = 0;
                _firstAxisInputDelay = 0;
            }
        }
    }
}
