/*
 * Reads player input every frame and turns it into movement and state changes on the other player
 * components. Setup must supply those components before the first Update. A frame is skipped while
 * the player is dead or resurrecting, or while time is stopped. Otherwise the frame handles the
 * interact and burst buttons first, then movement direction, then pause. A nonzero direction feeds
 * PlayerMoveBehavior and enters Move; a zero direction enters Idle.
 */
using Assets.Scripts.PlayerSystem;
using UnityEngine;

namespace PlayerSystem
{
    public class PlayerInputHandler : MonoBehaviour
    {
        #region Private Variables
        private PlayerStateController _playerStateController;
        private PlayerMoveBehavior _playerMoveBehavior;
        private PlayerInteractionController _playerInteractionController;
        #endregion

        #region Public Functions
        public void Setup(PlayerStateController playerStateController, PlayerMoveBehavior playerMoveBehavior, PlayerInteractionController playerInteractionController)
        {
            _playerStateController = playerStateController;
            _playerMoveBehavior = playerMoveBehavior;
            _playerInteractionController = playerInteractionController;
        }
        #endregion

        #region MonoBehaviour Callbacks
        private void Update()
        {
            if (Utilities.ConstantData.CurrentPlayerState == Utilities.CharacterState.Dead || Utilities.ConstantData.CurrentPlayerState == Utilities.CharacterState.Ressurrect)
                return;

            // A timeScale of zero or less stops all input handling, including the pause button.
            if (Time.timeScale <= 0)
                return;

            HandleInteractInput();
            HandleInputs();

            // Pause opens the pause menu only from the gameplay HUD while UI input is unlocked, so
            // it cannot open over another menu.
            if (InputSystem.InputMapper.Instance.GetButtonDown("Pause") &&
                !MenuSystem.UIController.instance.GetIsLockInput() && MenuSystem.UIController.instance.GetCurrentUIType() == MenuSystem.UIType.GameplayHUD)
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxMenuEnter);
                MenuSystem.UIController.instance.ShowMenu(MenuSystem.UIType.PauseMenu, true);
            }
        }
        #endregion

        #region Private Functions

        private void HandleInputs()
        {
            float horizontalDirection = 0;
            float verticalDirection = 0;

            // Get joystick
            horizontalDirection = InputSystem.InputMapper.Instance.GetAxisRaw("HorizontalJoystick");
            verticalDirection = InputSystem.InputMapper.Instance.GetAxisRaw("VerticalJoystick");
            
            // The fallback works per axis: a joystick value of exactly 0 on one axis lets the
            // d-pad supply that axis alone.
            if (horizontalDirection == 0)
                horizontalDirection = InputSystem.InputMapper.Instance.GetAxisRaw("HorizontalDpad");
            
            if (verticalDirection == 0)
                verticalDirection = InputSystem.InputMapper.Instance.GetAxisRaw("VerticalDpad");

            // Get keyboard
            if (InputSystem.InputMapper.Instance.GetButton("Left"))
                horizontalDirection = -1;
            // Digital buttons override the analog values and are checked in order, so holding Left
            // and Right together gives +1; likewise Up wins over Down.
            if (InputSystem.InputMapper.Instance.GetButton("Right"))
                horizontalDirection = +1;
            if (InputSystem.InputMapper.Instance.GetButton("Down"))
                verticalDirection = -1;
            if (InputSystem.InputMapper.Instance.GetButton("Up"))
                verticalDirection = +1;

            if (horizontalDirection != 0 || verticalDirection != 0)
            {
                _playerMoveBehavior.SetInput(new Vector2(horizontalDirection, verticalDirection));
                _playerStateController.EnterState(Utilities.CharacterState.Move);
            }
            else
            {
                _playerStateController.EnterState(Utilities.CharacterState.Idle);
            }

            // Rotation is fed every frame, even with zero input; SetRotation then only resets its
            // timer.
            _playerMoveBehavior.SetRotation(new Vector2(horizontalDirection, verticalDirection));
        }

        private void HandleInteractInput()
        {
            // Interaction is ignored once all bosses are dead; burst is not gated that way.
            if (InputSystem.InputMapper.Instance.GetButtonDown("Interact") && !FactorySystem.FactoryController.instance.IsAllBossDead())
                _playerInteractionController.Interact();

            if(InputSystem.InputMapper.Instance.GetButtonDown("Burst"))
                PlayerDataManager.Instance.CheckBurstGauge();
        }
        #endregion
    }
}
