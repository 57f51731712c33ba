/*
 * Keeps a shield on the player that absorbs up to Amount hits, then bursts into an area of damage.
 * It switches itself back on when its cooldown ends. The shield is pooled once, parented to a
 * reference object from ParentConstraintHelper, and toggled with SetActive rather than respawned.
 * Unlike the other skills, ExecuteSkill starts no cooldown: HandleShieldPreventDamage starts it on
 * the last allowed hit, and the cooldown's callback calls ExecuteSkill again.
 */
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class DarkVileController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private GameObject areaDamagePrefab;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;

        // Cooldown
        private bool _isOnCooldown;

        // Handle on executing skill
        private RefStruct _refStruct;
        /// <summary>
        /// Created on the first UpdateSkillAttribute and kept across resets.
        /// </summary>
        private GameObject _darkVileShieldGameObject;

        /// <summary>
        /// Hits absorbed since the shield last switched on; HandleSkill sets it back to zero.
        /// </summary>
        private int _currentHit;

        // Awake is called when the script instance is being loaded
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);

            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            // Handle on first time get this weapon
            if (_darkVileShieldGameObject == null)
            {
                // The shield is created inactive so that HandleSkill's active check passes and it
                // can scale and switch it on.
                Vector2 position = CombatHelper.GetPlayerPositionVector2();
                _darkVileShieldGameObject = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, position);
                _darkVileShieldGameObject.transform.SetParent(_refStruct.refGameObject.transform);
                _darkVileShieldGameObject.transform.localPosition = Vector3.zero;
                _darkVileShieldGameObject.SetActive(false);

                HandleSkill();
            }
            else
            {
                // Only an active shield is rescaled here, through ResetSize and then the new Size;
                // an inactive one is scaled when HandleSkill next turns it on.
                if (_darkVileShieldGameObject.activeSelf)
                {
                    _darkVileShieldGameObject.GetComponent<DamageEffectController>().ResetSize();
                    _darkVileShieldGameObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
                }
            }
        }

        public void ExecuteSkill()
        {
            // The flag stays set from a cast until the cooldown started by a broken shield ends,
            // so calls made while the shield is up do nothing.
            if (_isOnCooldown) return;

            _isOnCooldown = true;
            HandleSkill();
        }

        private void StartCooldown(float duration = -1)
        {
            // The shield stays hidden for the whole cooldown; the delayed callback then clears the
            // flag and calls ExecuteSkill, which shows it again.
            _darkVileShieldGameObject.SetActive(false);
            
            float actualSkillCooldown = _skillAttribute.MainAttribute.Cooldown -
                                        _skillAttribute.MainAttribute.Cooldown *
                                        PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) actualSkillCooldown = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(actualSkillCooldown, () =>
            {
                _isOnCooldown = false;
                ExecuteSkill();
            }).id;
        }

        private void HandleSkill()
        {
            // Returns early while the shield is up, so the hit count and scale are not changed
            // twice.
            if (_darkVileShieldGameObject.activeSelf) return;
            
            _currentHit = 0;
            _darkVileShieldGameObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
            _darkVileShieldGameObject.SetActive(true);
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerDarkVeilOn, ConstantData.player.transform);
        }

        public bool HandleShieldPreventDamage()
        {
            if (_darkVileShieldGameObject == null) return false;
            if (!_darkVileShieldGameObject.activeSelf) return false;

            // Trace with Amount 3: hit counts 0 and 1 are absorbed with the getting-hit sound; at
            // count 2 the hit is still absorbed, isFinished becomes true and the shield bursts.
            // With an Amount of 0 or less, the first hit is not absorbed but still ends the
            // shield.
            bool isDamagePrevented = _currentHit < _skillAttribute.MainAttribute.Amount;
            bool isFinished = _currentHit + 1 >= _skillAttribute.MainAttribute.Amount;

            _currentHit++;

            if (isFinished)
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerDarkVeilOff, ConstantData.player.transform);
                SpawnAreaDamage();
                // StartCooldown hides the shield, so hits during the cooldown return false at the
                // activeSelf check.
                StartCooldown();
            }
            else
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerDarkVeilGettingHit, ConstantData.player.transform);
            }
            
            return isDamagePrevented;
        }

        public void SpawnAreaDamage()
        {
            Vector2 position = CombatHelper.GetPlayerPositionVector2();
            var currentDamageArea = MasterObjectPoolerHelper.GetNewObject(areaDamagePrefab.name, position);
            currentDamageArea.transform.SetParent(_refStruct.refGameObject.transform);
            currentDamageArea.transform.localPosition = Vector3.zero;

            currentDamageArea.GetComponent<DamageEffectController>().Setup(this);
            currentDamageArea.transform.localScale *= _skillAttribute.MainAttribute.Size;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, damageIndex: 0);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            // The shield object is kept, so a later UpdateSkillAttribute takes the else branch,
            // and the shield reappears only when ExecuteSkill runs.
            if (_darkVileShieldGameObject != null) _darkVileShieldGameObject.SetActive(false);
            _currentHit = 0;

            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
