/*
 * Turns InputMapper state into bestiary navigation. Back closes the menu. Up, Down or the
 * VerticalDpad axis step the selection: -1 for up, +1 for down. A fresh press steps once right
 * away, and holding repeats the step after a 0.5 second delay, every 0.15 seconds. Setup must hand
 * over the controller before HandleInput runs, and the controller calls HandleInput only while its
 * input is unlocked.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.Bestiary
{
    public class BestiaryMenuInputHandler : MonoBehaviour
    {
        private BestiaryMenuController _bestiaryMenuController;

        private bool _isLockInput;
        /// <summary>
        /// Time the direction has been held. It resets to zero only when every direction is
        /// released.
        /// </summary>
        private float _firstAxisInputDelay;
        /// <summary>
        /// Time since the last repeat step. It resets only when a repeat fires, not on release, so
        /// it may already be partly filled when a later hold passes 0.5 seconds.
        /// </summary>
        private float _currentAxisInputDelay;
        
        public void Setup(BestiaryMenuController controller)
        {
            _bestiaryMenuController = controller;
        }

        public void HandleInput()
        {
            ProcessNormalInput();
            ProcessHoldDownInput();
        }

        private void ProcessNormalInput()
        {
            if (SingletonMonoBehaviour<InputMapper>.Instance.GetButtonDown("Back"))
            {
                _bestiaryMenuController.OnClickMainButton();
            }
            
            var axisDownHorizontal = SingletonMonoBehaviour<InputMapper>.Instance.GetAxisDown("VerticalDpad");
            // A positive axis value counts as up and a negative one as down.
            var isUpAxisInput = SingletonMonoBehaviour<InputMapper>.Instance.GetButtonDown("Up") || axisDownHorizontal > 0;
            var isDownAxisInput = SingletonMonoBehaviour<InputMapper>.Instance.GetButtonDown("Down") || axisDownHorizontal < 0;
            
            // If up and down are both pressed, up wins.
            if (isUpAxisInput)
            {
                _bestiaryMenuController.OnVertical(-1);
            }
            else if (isDownAxisInput)
            {
                _bestiaryMenuController.OnVertical(1);
            }
        }
        
        private void ProcessHoldDownInput()
        {
            var axisRawValueHorizontal = SingletonMonoBehaviour<InputMapper>.Instance.GetAxisRaw("VerticalDpad");
            var isUpAxisInput = SingletonMonoBehaviour<InputMapper>.Instance.GetButton("Up") || axisRawValueHorizontal > 0;
            var isDownAxisInput = SingletonMonoBehaviour<InputMapper>.Instance.GetButton("Down") || axisRawValueHorizontal < 0;
            
            if (isUpAxisInput || isDownAxisInput)
            {
                // At 60 fps, a one-second hold gives the press step, then a 0.5 second wait, then
                // repeats at about 0.67, 0.83 and 1.0 seconds. That is about three extra steps.
                if (_firstAxisInputDelay < .5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                }
                else if (_currentAxisInputDelay < .15f)
                {
                    _currentAxisInputDelay += Time.deltaTime;
                }
                else
                {
                    _currentAxisInputDelay = 0;
                    
                    // As with single presses, up wins when both are held.
                    if (isUpAxisInput)
                    {
                        _bestiaryMenuController.OnVertical(-1);
                    }
                    else
                    {
                        _bestiaryMenuController.OnVertical(1);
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
