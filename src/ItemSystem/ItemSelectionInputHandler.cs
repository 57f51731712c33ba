/*
 * Turns menu input into confirm and cursor moves on an ItemSelectionController. Each HandleInput
 * call first handles fresh presses, then hold-to-repeat. Timing uses unscaled time, so it still
 * works while Time.timeScale is 0, as it is when a chest opens.
 */
using CombatSystem;
using InputSystem;
using ItemSystem.CorruptionSystem;
using UnityEngine;

namespace ItemSystem
{
    public class ItemSelectionInputHandler : MonoBehaviour
    {
        private ItemSelectionController _itemSelectionController;

        /// <summary>
        /// Time a direction has been held, counted up to 0.5 seconds before repeats begin.
        /// </summary>
        private float _firstAxisInputDelay;
        /// <summary>
        /// Time since the last repeated step, counted up to 0.15 seconds.
        /// </summary>
        private float _currentAxisInputDelay;
        public void Setup(ItemSelectionController controller)
        {
            _itemSelectionController = controller;
        }
        
        
        public void HandleInput()
        {
            ProcessNormalInput();
            ProcessHoldDownInput();
        }

        // for one press action only 
        private void ProcessNormalInput()
        {
            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _itemSelectionController.OnConfirmSelectedButton();
            }
            
            var verticalDpadInput = InputMapper.Instance.GetAxisDown("VerticalDpad");
            // Up sends -1 and down sends +1 to OnVertical; the D-pad axis sign maps the same way.
            bool verticalUp = InputMapper.Instance.GetButtonDown("Up") || verticalDpadInput > 0f;
            bool verticalDown = InputMapper.Instance.GetButtonDown("Down") || verticalDpadInput < 0f;
            
            var horizontalDpadInput = InputMapper.Instance.GetAxisDown("HorizontalDpad");
            bool horizontalLeft = InputMapper.Instance.GetButtonDown("Left") || horizontalDpadInput < 0f;
            bool horizontalRight = InputMapper.Instance.GetButtonDown("Right") || horizontalDpadInput > 0f;
            
            if (verticalUp)
            {
                _itemSelectionController.OnVertical(-1);
            }

            if (verticalDown)
            {
                _itemSelectionController.OnVertical(1);
            }
            
            if (horizontalLeft)
            {
                _itemSelectionController.OnHorizontal(-1);
            }
            
            if (horizontalRight)
            {
                _itemSelectionController.OnHorizontal(1);
            }
            
        }

        // for hold down action to move the cursor
        private void ProcessHoldDownInput()
        {
            
            var verticalDpadInput = InputMapper.Instance.GetAxisRaw("VerticalDpad");
            bool verticalUp = InputMapper.Instance.GetButton("Up") || verticalDpadInput > 0f;
            bool verticalDown = InputMapper.Instance.GetButton("Down") || verticalDpadInput < 0f;
            
            var horizontalDpadInput = InputMapper.Instance.GetAxisRaw("HorizontalDpad");
            bool horizontalLeft = InputMapper.Instance.GetButton("Left") || horizontalDpadInput < 0f;
            bool horizontalRight = InputMapper.Instance.GetButton("Right") || horizontalDpadInput > 0f;

            if (verticalUp || verticalDown || horizontalLeft || horizontalRight)
            {
                // The 0.5-second wait keeps a short tap, already handled by ProcessNormalInput,
                // from also repeating. Example: holding for 0.8 seconds gives the tap step plus
                // about two repeats.
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.unscaledDeltaTime;
                    return;
                }
                
                if (_currentAxisInputDelay < 0.15f)
                {
                    _currentAxisInputDelay += Time.unscaledDeltaTime;
                    return;
                }
                // Resetting gives one step every 0.15 seconds while held.
                _currentAxisInputDelay = 0;

                if (verticalUp)
                {
                    _itemSelectionController.OnVertical(-1);
                }
                
                if (verticalDown)
                {
                    _itemSelectionController.OnVertical(1);
                }
                
                if (horizontalLeft)
                {
                    _itemSelectionController.OnHorizontal(-1);
                }
            
                if (horizontalRight)
                {
                    _itemSelectionController.OnHorizontal(1);
                    return;
                }
            }
            else
            {
                // Releasing every direction restarts the 0.5-second wait for the next hold.
                _firstAxisInputDelay = 0f;
            }
        }
    }
}
