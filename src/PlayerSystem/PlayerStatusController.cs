/*
 * Applies damage, healing, EXP and stun to the player. It keeps health, EXP and level in
 * PlayerDataManager and mirrors them on the HUD through UIController. Setup, called from
 * PlayerStateController.FactorySetup, resets level, kill count and stats and fills the HUD.
 * Ordinary damage passes checks for death, a dodge roll, invincibility, an open immunity window
 * and two damage-preventing bonuses; direct damage checks only death. Surviving an ordinary hit
 * opens a 0.5 s immunity window, while health at or below zero enters Dead. One EXP gain can
 * cascade through several level-ups.
 */
using Assets.Scripts.CollectSystem;
using CombatSystem;
using DataManagerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace PlayerSystem
{
    /// <summary>
    /// Handle the health and experience of the character.
    /// </summary>
    public class PlayerStatusController : MonoBehaviour, IActor
    {
        #region Private Variables
        private PlayerStateController _playerStateController;
        private PlayerAnimationController _playerAnimationController;

        /// <summary>
        /// Id of the delayed call that closes the immunity window; while LeanTween still has it,
        /// ImmortalFrame does nothing.
        /// </summary>
        private int _immortalFrameDurationLeanTweenId;
        /// <summary>
        /// Length in seconds of the immunity window and flash after a hit.
        /// </summary>
        private float _frameDuration = 0.5f;

        private bool _isStunned;

        private Rigidbody2D _rigidbody2D;

        #endregion

        #region MonoBehaviour Callbacks
        private void Awake()
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }
        #endregion

        #region Public Functions
        public void Setup(PlayerStateController playerStateController, PlayerAnimationController playerAnimationController)
        {
            _playerStateController = playerStateController;
            _playerAnimationController = playerAnimationController;

            // This clears any immunity flag left over from a window cancelled in OnDisable.
            Utilities.ConstantData.IsPlayerCannotTakeDamage = false;
            PlayerDataManager.Instance.SetupPlayerLevel();
            PlayerDataManager.Instance.ResetKillCount();
            ItemDropController.instance.Setup();
            PlayerDataManager.Instance.SetupCurrentStat(this, playerAnimationController);

            MenuSystem.UIController.instance.UpdateResource();

            MenuSystem.UIController.instance.SetPlayerCharacterImage(PlayerDataManager.Instance.GetPlayerCharacterDescriptionData(Utilities.ConstantData.CharacterEnum).characterSprite);
            MenuSystem.UIController.instance.SetPlayerWeaponImage(ItemDataManager.Instance.GetSkillDetail(ItemDataManager.Instance.GetCurrentWeapon()).itemIcon);

            MenuSystem.UIController.instance.UpdateEXPBar(PlayerDataManager.Instance.GetCurrentEXP(), true, PlayerDataManager.Instance.GetCurrentLevel());
            MenuSystem.UIController.instance.UpdateHealthBar(PlayerDataManager.Instance.GetCurrentHealth() / PlayerDataManager.Instance.GetCurrentMaxHealth());
        }

        public bool CanTakeDamage()
        {
            return !IsDead();
        }

        public void ReceiveDamage(float damage)
        {
            if (IsDead())
                return;

            if (IsDodged())
                return;

            if (Utilities.ConstantData.IsPlayerInvincible)
                return;

            if (Utilities.ConstantData.IsPlayerCannotTakeDamage)
                return;

            // Each call returns true when it absorbs this hit. DarkVile is tried before
            // ManaShield, so at most one of them absorbs a given hit.
            if (PlayerDataManager.Instance.HandleDarkVilePreventDamage())
            {
                return;
            }

            if (PlayerDataManager.Instance.HandleManaShieldPreventDamage())
            {
                return;
            }

            CalculateDamageReceive(damage);
        }


        /// <summary>
        /// Skips dodge, invincibility, the immunity window and the shields. Afterwards only the
        /// flash plays, so no window blocks the next hit.
        /// </summary>
        public void ReceiveDirectDamage(float damage)
        {
            if (IsDead())
                return;

            CalculateDamageReceive(damage, isDirectDamage: true);
        }

        private bool IsDodged()
        {
            // The integer Random.Range excludes 100, so rolls run 0–99. A rate of 25 dodges on
            // rolls 0–24 (25%); 0 never dodges, and 100 or more always does.
            int rollPercentage = Random.Range(0, 100);
            return Utilities.ConstantData.PlayerDodgeRate > rollPercentage;
        }

        private void CalculateDamageReceive(float damage, bool isDirectDamage = false)
        {
            float oldHp = PlayerDataManager.Instance.GetCurrentHealth();

            // Direct damage skips the defense reduction that CalculateDamage applies to the Player type.
            EntityType target = isDirectDamage ? EntityType.Enemy : EntityType.Player;

            float newHp = CombatHelper.CalculateHpAfterDamaged(damage, oldHp, target);

            PlayerDataManager.Instance.SetCurrentHealth(newHp);
            MenuSystem.UIController.instance.UpdateHealthBar(newHp / PlayerDataManager.Instance.GetCurrentMaxHealth());

            // The HP tutorial is requested below 70% health, e.g. 60 of 100 gives 0.6.
            if(newHp / PlayerDataManager.Instance.GetCurrentMaxHealth() < 0.7f)
                MenuSystem.UIController.instance.ShowTutorial(TutorialEnum.Hp, true);

            if (!isDirectDamage)
            {
                ImmortalFrame(_frameDuration);
            }
            else
            {
                PlayImmortalFrameFlash(_frameDuration);
            }

            // The death check uses the updated health, so the hurt voice plays only on hits the
            // player survives.
            if (IsDead())
            {
                _playerStateController.EnterState(CharacterState.Dead);
            }
            else
            {
                switch (Utilities.ConstantData.CharacterEnum)
                {
                    case PlayerCharacterEnum.Adventurer:
                    case PlayerCharacterEnum.Hunter:
                    case PlayerCharacterEnum.Mage:
                        AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerGetsHitMale, transform);
                        break;
                    case PlayerCharacterEnum.Knight:
                    case PlayerCharacterEnum.Sage:
                        AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerGetsHitFemale, transform);
                        break;
                }
                
            }
        }

        /// <summary>
        /// Health of exactly 0 already counts as dead.
        /// </summary>
        public bool IsDead()
        {
            return PlayerDataManager.Instance.GetCurrentHealth() <= 0;
        }

        private void ImmortalFrame(float duration)
        {
            if (IsDead())
                return;

            // While the previous delayed call is still registered, overlapping hits neither extend
            // nor restart the window.
            if (LeanTween.descr(_immortalFrameDurationLeanTweenId) != null)
                return;

            Utilities.ConstantData.IsPlayerCannotTakeDamage = true;
            PlayImmortalFrameFlash(duration);

            _immortalFrameDurationLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                Utilities.ConstantData.IsPlayerCannotTakeDamage = false;
            }).id;

        }

        private void PlayImmortalFrameFlash(float frameDuration)
        {
            _playerAnimationController.StartImmortalFrameAnimation(frameDuration);
        }

        /// <summary>
        /// EXP is scaled by the current growth, e.g. 10 EXP at growth 1.5 adds 15. Nothing is
        /// gained once all bosses are dead.
        /// </summary>
        public void ReceiveEXP(float EXP)
        {
            if (IsDead() || FactorySystem.FactoryController.instance.IsAllBossDead())
                return;

            PlayerDataManager.Instance.AddEXP(EXP * PlayerDataManager.Instance.GetCurrentGrowth());
            CheckLevelUp();
        }

        /// <summary>
        /// OnLevelUp subtracts the threshold and calls back here, so a large gain levels up
        /// repeatedly until EXP is below the new level's threshold. Each level-up opens item
        /// selection. The bar then shows EXP as a fraction of the current threshold.
        /// </summary>
        private void CheckLevelUp()
        {
            bool isLevelUp = PlayerDataManager.Instance.GetCurrentEXP() >= CurrentMaxEXPThreshold();
            if (isLevelUp)
            {
                OnLevelUp();
            }

            float dealtEXP = PlayerDataManager.Instance.GetCurrentEXP() / CurrentMaxEXPThreshold();
            MenuSystem.UIController.instance.UpdateEXPBar(dealtEXP, isLevelUp, PlayerDataManager.Instance.GetCurrentLevel());
        }

        public void OnLevelUp()
        {
            if (IsDead())
                return;

            if (Utilities.ConstantData.CurrentPlayerState == CharacterState.Dead)
                return;

            // The threshold is taken before LevelUp, so the EXP removed matches the level just
            // completed. The dead checks above return before any EXP is removed.
            PlayerDataManager.Instance.AddEXP(-CurrentMaxEXPThreshold());
            
            PlayerDataManager.Instance.LevelUp();
            HealthRestore(PlayerDataManager.Instance.GetTemporaryBonusStats().levelUpHealingValue);

            CheckLevelUp();

            MenuSystem.UIController.instance.ShowMenu(MenuSystem.UIType.ItemSelection, true);
        }

        /// <summary>
        /// Raises the level levelUpTime times without touching EXP or healing. Each time it opens
        /// item selection and sets the EXP bar to 0; a count of 0 or less does nothing.
        /// </summary>
        public void OnForceLevelUpOnStart(int levelUpTime)
        {
            for(int i = 0; i < levelUpTime; i++)
            {
                PlayerDataManager.Instance.LevelUp();
                MenuSystem.UIController.instance.ShowMenu(MenuSystem.UIType.ItemSelection, true);
                MenuSystem.UIController.instance.UpdateEXPBar(0, true,PlayerDataManager.Instance.GetCurrentLevel());
            }
        }
        
        /// <summary>
        /// The threshold for level L is L + 0.5 + 3(L−1) + 3·floor(L/10), plus 4·floor(L/20) from
        /// level 20 and 3·floor(L/30) from level 30. Worked values: L=1 gives 1.5, L=10 gives
        /// 10.5+27+3 = 40.5, L=20 gives 20.5+57+6+4 = 87.5, and L=30 gives 30.5+87+9+4+3 = 133.5.
        /// </summary>
        private float CurrentMaxEXPThreshold()
        {
            float addMax20Level = 0;
            float addMax30Level = 0;

            if (PlayerDataManager.Instance.GetCurrentLevel() >= 20)
                addMax20Level = Mathf.Floor(PlayerDataManager.Instance.GetCurrentLevel() / 20) * 4;

            if (PlayerDataManager.Instance.GetCurrentLevel() >= 30)
                addMax30Level = Mathf.Floor(PlayerDataManager.Instance.GetCurrentLevel() / 30) * 3;

            return PlayerDataManager.Instance.GetCurrentLevel() + 0.5f +
                    ((PlayerDataManager.Instance.GetCurrentLevel() - 1) * 3 +
                    Mathf.Floor(PlayerDataManager.Instance.GetCurrentLevel() / 10) * 3 +
                    (addMax20Level + addMax30Level));
        }

        /// <summary>
        /// Ignores dead players and non-positive amounts, so it can never revive. Each accepted
        /// heal increments HealingCount before the healing achievement check.
        /// </summary>
        public void HealthRestore(float healAmount, bool isNotPlaySound = false)
        {
            if (IsDead() || healAmount <= 0)
                return;

            IncreaseHealth(healAmount, isNotPlaySound);

            Utilities.ConstantData.HealingCount += 1;
            AchievementSystem.AchievementHelper.CheckHealing();
        }

        /// <summary>
        /// Bypasses HealthRestore's dead check because health is 0 here, and adds nothing to
        /// HealingCount. The heal is max health × percentage, followed by a 5 s immunity window.
        /// </summary>
        public void HealthRestoreOnResurrect(float healPercentage)
        {
            IncreaseHealth(PlayerDataManager.Instance.GetCurrentMaxHealth() * healPercentage, true);
            ImmortalFrame(5f);
        }

        private void IncreaseHealth(float healAmount, bool isNotPlaySound = false)
        {
            float oldHp = PlayerDataManager.Instance.GetCurrentHealth();
            float maxHp = PlayerDataManager.Instance.GetCurrentMaxHealth();

            float newHp = CombatHelper.CalculateHpAfterHealed(healAmount, oldHp, maxHp);

            PlayerDataManager.Instance.SetCurrentHealth(newHp);
            MenuSystem.UIController.instance.UpdateHealthBar(newHp / PlayerDataManager.Instance.GetCurrentMaxHealth());

            // Silent heals still update health and the bar; only the voice is skipped.
            if (isNotPlaySound)
                return;

            switch (Utilities.ConstantData.CharacterEnum)
            {
                case PlayerCharacterEnum.Adventurer:
                case PlayerCharacterEnum.Hunter:
                case PlayerCharacterEnum.Mage:
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerGetHealMale, transform);
                    break;
                case PlayerCharacterEnum.Knight:
                case PlayerCharacterEnum.Sage:
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerGetHealFemale, transform);
                    break;
            }
        }

        /// <summary>
        /// Stunning turns off Rigidbody2D simulation, so the body takes no part in physics
        /// contacts, and forces Idle. Unstunning restores simulation but leaves the state alone for
        /// the next input frame to set.
        /// </summary>
        public void SetStun(bool IsStunned)
        {
            _isStunned = IsStunned;
            _rigidbody2D.simulated = !_isStunned;
            if (_isStunned)
                _playerStateController.EnterState(CharacterState.Idle);
        }

        public bool IsStunned()
        {
            return _isStunned;
        }
        #endregion

        #region OnDestroy

        /// <summary>
        /// Part of IActor: the player is never reported as a boss.
        /// </summary>
        public bool IsBoss()
        {
            return false;
        }

        /// <summary>
        /// Resets the global healing count and cancels the immunity-ending call. If the window was
        /// open, IsPlayerCannotTakeDamage stays true until Setup clears it.
        /// </summary>
        public void OnDisable()
        {
            Utilities.ConstantData.HealingCount = 0;
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_immortalFrameDurationLeanTweenId);
        }

        #endregion
    }
}
