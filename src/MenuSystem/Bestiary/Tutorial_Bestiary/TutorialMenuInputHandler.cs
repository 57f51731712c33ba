/*
 * Turns InputMapper state into tutorial menu navigation. Back asks the controller to close. Up,
 * Down or the VerticalDpad axis step the selection by -1 or +1. A press steps once right away, and
 * a held direction starts repeating after 0.5 seconds, then every 0.15 seconds. Setup must set the
 * controller before HandleInput, which the controller calls only while tutorial input is unlocked.
 */
using InputSystem;
using UnityEngine;

namespace MenuSystem.Bestiary.Tutorial_Bestiary
{
    public class TutorialMenuInputHandler : MonoBehaviour
    {
        private TutorialMenuController _bestiaryMenuController;

        private bool _isLockInput;
        /// <summary>
        /// Seconds the direction has been held. It goes back to zero only once no direction is
        /// pressed.
        /// </summary>
        private float _firstAxisInputDelay;
        /// <summary>
        /// Seconds since the last repeat step. It resets only when a repeat fires, so its value
        /// carries over from an earlier hold.
        /// </summary>
        private float _currentAxisInputDelay;
        
        public void Setup(TutorialMenuController controller)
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
            // The button's down state or a positive axis edge counts as up, and a negative edge
            // counts as down.
            var isUpAxisInput = SingletonMonoBehaviour<InputMapper>.Instance.GetButtonDown("Up") || axisDownHorizontal > 0;
            var isDownAxisInput = SingletonMonoBehaviour<InputMapper>.Instance.GetButtonDown("Down") || axisDownHorizontal < 0;
            
            // If both directions register in the same frame, up takes precedence.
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
                // At 60 fps, holding down for one second gives one press step and then repeats at
                // about 0.67, 0.83 and 1.0 seconds.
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
                    
                    // While both are held, repeats go up.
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
