/*
 * Polls menu input each frame for MainMenuController and turns it into controller calls: single
 * presses act once, and held directions repeat after a delay. Setup must supply the controller
 * before HandleInput runs, and the controller calls HandleInput only while menu input is unlocked.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.MainMenu
{
    public class MainMenuInputHandler : MonoBehaviour
    {
        private MainMenuController _mainMenuController;

        /// <summary>
        /// Seconds a direction has been held toward the 0.5 s initial delay, and seconds since the
        /// last repeat toward the 0.15 s repeat interval.
        /// </summary>
        private float _firstAxisInputDelay;
        private float _currentAxisInputDelay;
        int _trophyIndex = 1;
        private int _activityIndex;

        public void Setup(MainMenuController controller)
        {
            _mainMenuController = controller;
        }

        /// <summary>
        /// This function detects the inputs and let MainMenuController process them.
        /// </summary>
        public void HandleInput()
        {
            ProcessNormalInput();
            ProcessHoldDownInput();
        }

        /// <summary>
        /// This function process the normal inputs.
        /// The inputs meaning any LeftStick in OnAxisDown which is joystick detection method is excluded in here.
        /// </summary>
        private void ProcessNormalInput()
        {
            if (Input.anyKeyDown)
            {
                // Any key is forwarded, including those handled below; the controller ignores it
                // outside the splash screen, and the tween flag it sets makes the confirm check
                // below return on that same frame.
                _mainMenuController.OnStartScreenAnyKeyDown(false);
            }

            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _mainMenuController.OnConfirmSelectedButton();
            }

            float axisVerticalValue = InputMapper.Instance.GetAxisDown("VerticalDpad");
            float axisHorizontalValue = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            bool isUp = InputMapper.Instance.GetButtonDown("Up") || axisVerticalValue > 0.0f;
            bool isDown = InputMapper.Instance.GetButtonDown("Down") || axisVerticalValue < 0.0f;
            bool isLeft = InputMapper.Instance.GetButtonDown("Left") || axisHorizontalValue < 0.0f;
            bool isRight = InputMapper.Instance.GetButtonDown("Right") || axisHorizontalValue > 0.0f;

            // Only one direction is used per frame, in the order up, down, horizontal; up passes
            // -1, toward lower button indices.
            if (isUp)
            {
                _mainMenuController.OnVertical(-1);
            }
            else if (isDown)
            {
                _mainMenuController.OnVertical(1);
            }
            else if (isLeft || isRight)
            {
                _mainMenuController.OnHorizontal();
            }
        }

        /// <summary>
        /// This function process the holding inputs.
        /// The inputs meaning any LeftStick in OnAxis which is joystick detection method is excluded in here.
        /// </summary>
        private void ProcessHoldDownInput()
        {
            float axisVerticalValue = InputMapper.Instance.GetAxisRaw("VerticalDpad");
            float axisHorizontalValue = InputMapper.Instance.GetAxisRaw("HorizontalDpad");

            bool isUp = InputMapper.Instance.GetButton("Up") || axisVerticalValue > 0.0f;
            bool isDown = InputMapper.Instance.GetButton("Down") || axisVerticalValue < 0.0f;
            bool isLeft = InputMapper.Instance.GetButton("Left") || axisHorizontalValue < 0.0f;
            bool isRight = InputMapper.Instance.GetButton("Right") || axisHorizontalValue > 0.0f;

            // A press acts once through ProcessNormalInput; after 0.5 s of continuous hold, a step
            // repeats each time the repeat timer passes 0.15 s. Time is added only while below a
            // threshold, so the step comes on the first frame after a threshold is reached.
            if (isUp || isDown || isLeft || isRight)
            {
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                    return;
                }
                else
                {
                    if (_currentAxisInputDelay < 0.15f)
                    {
                        _currentAxisInputDelay += Time.deltaTime;
                        return;
                    }
                    else
                    {
                        _currentAxisInputDelay = 0;

                        if (isUp)
                        {
                            _mainMenuController.OnVertical(-1);
                        }
                        else if (isDown)
                        {
                            _mainMenuController.OnVertical(1);
                        }
                        else if (isLeft || isRight)
                        {
                            _mainMenuController.OnHorizontal();
                        }
                    }
                }
            }
            else
            {
                // Releasing every direction restarts only the initial delay; the repeat timer
                // keeps its value.
                _firstAxisInputDelay = 0;
            }
        }
    }
}
