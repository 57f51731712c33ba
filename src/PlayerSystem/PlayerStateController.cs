/*
 * Owns the player's current state, stored globally in ConstantData.CurrentPlayerState, and wires
 * the sibling player components together. FactorySetup must run after Awake has collected those
 * components; it sets each one up and then enters Idle. Each frame outside Dead, it moves the
 * camera to the player and either runs movement in Move or counts standing-still time. Entering
 * Dead leads to a resurrection when a revive bonus is positive. Otherwise a timed death sequence
 * opens the summary screen and broadcasts GoToGameOver. Disabling cancels pending timers and
 * resets the state to Idle.
 */
using Assets.Scripts.PlayerSystem;
using velbevex.Signaler.Core;
using QFSW.MOP2;
using Signal;
using UnityEngine;
using Utilities;

namespace PlayerSystem
{
    /// <summary>
    /// Manage the state of the character.
    /// Manage the reference of other controller, which are children of Character.
    /// </summary>
    public class PlayerStateController : PoolableMonoBehaviour, IBroadcaster
    {
        #region Serialized Fields

        [SerializeField] PlayerInteractionController playerInteractionController;
        [SerializeField] private SpriteRenderer[] playerSpriteList;

        #endregion

        #region Private Variables

        private PlayerInputHandler _playerInputHandler;
        private PlayerStatusController _playerStatusController;
        private PlayerMoveBehavior _playerMoveBehavior;
        private PlayerAnimationController _playerAnimationController;
        private PlayerAttackController _playerAttackController;

        private int _delayDeadLeanTweenId;

        #endregion

        #region MonoBehaviour Callbacks

        /// <summary>
        /// These components come from this same GameObject; playerInteractionController comes from
        /// the serialized field instead.
        /// </summary>
        private void Awake()
        {
            _playerStatusController = GetComponent<PlayerStatusController>();
            _playerMoveBehavior = GetComponent<PlayerMoveBehavior>();
            _playerInputHandler = GetComponent<PlayerInputHandler>();
            _playerAnimationController = GetComponent<PlayerAnimationController>();
            _playerAttackController = GetComponent<PlayerAttackController>();
        }

        #endregion

        #region Public Functions
        public void FactorySetup()
        {
            // Status setup runs before movement setup, so PlayerDataManager.SetupCurrentStat has
            // been called before PlayerMoveBehavior reads GetCurrentMoveSpeed.
            _playerStatusController.Setup(this, _playerAnimationController);
            _playerMoveBehavior.Setup(this, _playerStatusController, _playerAnimationController);
            _playerInputHandler.Setup(this, _playerMoveBehavior, playerInteractionController);
            _playerAnimationController.Setup(_playerMoveBehavior);
            _playerAttackController.Setup();

            // Enter Idle State after setup.
            EnterState(CharacterState.Idle);
        }

        private void Update()
        {
            // Only Dead stops the camera and the timer. During Ressurrect, the else branch keeps
            // adding standing-still time.
            if (Utilities.ConstantData.CurrentPlayerState == CharacterState.Dead)
                return;

            CameraSystem.CameraController.Instance.MoveCamera(transform.position);
            if (Utilities.ConstantData.CurrentPlayerState == CharacterState.Move)
            {
                _playerMoveBehavior.HandlePlayerMove();
                // Any frame in Move resets the timer to 0; other states add deltaTime, e.g. 3 s
                // idle at 60 fps adds 180 × 0.0167 ≈ 3.
                Utilities.ConstantData.CurrentStandingStillDuration = 0;
            }
            else
            {
                Utilities.ConstantData.CurrentStandingStillDuration += Time.deltaTime;
                AchievementSystem.AchievementHelper.CheckStayStill();
            }
        }

        #endregion

        #region State Controlling Functions

        /// <summary>
        /// Call when need to change the state.
        /// </summary>
        /// <param name="targetState">The target state need to enter.</param>
        public void EnterState(CharacterState targetState)
        {
            // The state is stored before the switch. The early return for a stunned player
            // therefore skips only the Move animation; CurrentPlayerState is still Move.
            Utilities.ConstantData.CurrentPlayerState = targetState;
            switch (Utilities.ConstantData.CurrentPlayerState)
            {
                case CharacterState.Idle:
                    _playerAnimationController.PlayAnimation(PlayerAnimationEnum.Idle);
                    break;
                case CharacterState.Move:
                    if (_playerStatusController.IsStunned())
                        return;

                    _playerAnimationController.PlayAnimation(PlayerAnimationEnum.Move);
                    break;
                case CharacterState.Dead:
                    _playerAnimationController.PlayAnimation(PlayerAnimationEnum.Idle);
                    // Within this class, UI input is unlocked again only at the end of Resurrect.
                    MenuSystem.UIController.instance.SetIsLockInput(true);
                    OnDeath();
                    break;
                case CharacterState.Ressurrect:
                    Resurrect();
                    break;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// A positive reviveHealthPercentage switches the state from Dead to Ressurrect, so Update
        /// resumes. Otherwise the burst gauge is reset and the death sequence plays.
        /// </summary>
        private void OnDeath()
        {
            // Check resurrect
            if (PlayerDataManager.Instance.GetTemporaryBonusStats().reviveHealthPercentage > 0)
            {
                // Resurrect
                EnterState(CharacterState.Ressurrect);
                return;
            }

            PlayerDataManager.Instance.ResetBurst();
            DeadAnimation();
        }

        /// <summary>
        /// Runs the death sequence. It stops music, plays a voice chosen by character (the five
        /// listed characters only) and plays Death. After 35 frames' worth of time it shows the
        /// summary screen. After another 109 frames it checks the death achievement and broadcasts
        /// GoToGameOver. Both delays reuse _delayDeadLeanTweenId, so ResetVariable cancels
        /// whichever stage is pending.
        /// </summary>
        private void DeadAnimation()
        {
            AudioSystem.AudioController.Instance.StopCurrentBgm();

            switch (Utilities.ConstantData.CharacterEnum)
            {
                case PlayerCharacterEnum.Adventurer:
                case PlayerCharacterEnum.Hunter:
                case PlayerCharacterEnum.Mage:
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerDiesMale, transform);
                    break;
                case PlayerCharacterEnum.Knight:
                case PlayerCharacterEnum.Sage:
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerDiesFemale, transform);
                    break;
            }
            _playerAnimationController.PlayAnimation(PlayerAnimationEnum.Death);

            _delayDeadLeanTweenId =  LeanTween.delayedCall(Utilities.LeanTweenHelper.ConvertFrameToSeconds(35), () => 
            {
                MenuSystem.UIController.instance.ShowMenu(MenuSystem.UIType.SummaryScreen, true);
                _delayDeadLeanTweenId = LeanTween.delayedCall(Utilities.LeanTweenHelper.ConvertFrameToSeconds(109), () =>
                {
                    AchievementSystem.AchievementHelper.CheckDead();
                    Signaler.Instance.Broadcast<GoToGameOver>(this);
                }).id;
            }).id;
        }

        /// <summary>
        /// Plays the death voice and the Death animation and waits for its length. It then plays a
        /// select sound and the Resurrect animation and waits for that length. Finally it enters
        /// Idle, heals, disables resurrection and unlocks input. Example: with a
        /// reviveHealthPercentage of 0.5 and 200 max health, HealthRestoreOnResurrect heals 100 and
        /// opens a 5 s immunity window.
        /// </summary>
        private void Resurrect()
        {
            switch (Utilities.ConstantData.CharacterEnum)
            {
                case PlayerCharacterEnum.Adventurer:
                case PlayerCharacterEnum.Hunter:
                case PlayerCharacterEnum.Mage:
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerDiesMale, transform);
                    break;
                case PlayerCharacterEnum.Knight:
                case PlayerCharacterEnum.Sage:
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerDiesFemale, transform);
                    break;
            }
            _playerAnimationController.PlayAnimation(PlayerAnimationEnum.Death);
            _delayDeadLeanTweenId = LeanTween.delayedCall(_playerAnimationController.GetAnimationLength(PlayerAnimationEnum.Death), () =>
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxMenuSelect, transform);
                _playerAnimationController.PlayAnimation(PlayerAnimationEnum.Resurrect);
                _delayDeadLeanTweenId = LeanTween.delayedCall(_playerAnimationController.GetAnimationLength(PlayerAnimationEnum.Resurrect), () =>
                {
                    EnterState(CharacterState.Idle);

                    // The percentage is read before DisableResurrect runs.
                    float resurrectHealthPercentage = PlayerDataManager.Instance.GetTemporaryBonusStats().reviveHealthPercentage;
                    _playerStatusController.HealthRestoreOnResurrect(resurrectHealthPercentage);

                    PlayerDataManager.Instance.DisableResurrect();

                    MenuSystem.UIController.instance.SetIsLockInput(false);
                }).id;
            }).id;
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Runs on disable. It cancels any pending death or resurrect delay, re-enables every
        /// player sprite, and resets the global state to Idle with zero standing-still time, so the
        /// next enable starts from Idle.
        /// </summary>
        private void ResetVariable()
        {
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_delayDeadLeanTweenId);
            foreach (SpriteRenderer spriteRenderer in playerSpriteList)
            {
                spriteRenderer.enabled = true;
            }
            Utilities.ConstantData.CurrentPlayerState = CharacterState.Idle;
            Utilities.ConstantData.CurrentStandingStillDuration = 0;
        }

        #endregion

        #region Pool
        public void ReleasePlayer()
        {
            // ClearCubism runs before Release, the PoolableMonoBehaviour method that hands the
            // object back.
            _playerAnimationController.ClearCubism();
            Release();
        }
        #endregion

        #region OnDestroy

        private void OnDisable()
        {
            ResetVariable();
        }

        #endregion
    }
}
