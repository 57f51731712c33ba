/*
 * Turns menu input into controller calls each frame the controller asks for it: taps confirm,
 * discard or toggle at once, and a held direction repeats the toggle. Setup must supply the
 * controller before HandleInput runs.
 */
using InputSystem;
using UnityEngine;

namespace ChestSystem
{
    public class ChestOpenMenuInputHandler : MonoBehaviour
    {
        private ChestOpenMenuController _chestOpenMenuController;

        private bool _isLockInput;
        private float _firstAxisInputDelay = 0;
        private float _currentAxisInputDelay = 0;
        
        public void Setup(ChestOpenMenuController controller)
        {
            _chestOpenMenuController = controller;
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
                _chestOpenMenuController.OnConfirm();
            }
            
            if (InputMapper.Instance.GetButtonDown("Back"))
            {
                _chestOpenMenuController.OnDiscard();
            }

            float axisDown = InputMapper.Instance.GetAxisDown("HorizontalDpad");

            // Left, Right or any nonzero d-pad axis all toggle, since with two buttons the
            // direction makes no difference.
            if (InputMapper.Instance.GetButtonDown("Left") || InputMapper.Instance.GetButtonDown("Right") || axisDown != 0)
            {
                _chestOpenMenuController.OnHorizontal();
            }
        }

        /// <summary>
        /// After 0.5 seconds of holding, the toggle repeats every 0.15 seconds, timed with unscaled
        /// delta because the menu sets Time.timeScale to 0. Releasing resets only the initial-hold
        /// timer, and the repeat timer keeps its value.
        /// </summary>
        private void ProcessHoldDownInput()
        {
            float axisHoldDown = InputMapper.Instance.GetAxisRaw("HorizontalDpad");
            
            if (InputMapper.Instance.GetButton("Left") || InputMapper.Instance.GetButton("Right") || axisHoldDown != 0)
            {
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
                _currentAxisInputDelay = 0;
                _chestOpenMenuController.OnHorizontal();
                return;
            }
            
            _firstAxisInputDelay = 0;
        }
    }
}
