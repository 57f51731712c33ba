/*
 * Keeps one pooled shield object attached to the player's reference pivot and uses it to absorb
 * incoming damage. Each absorbed hit is counted, and once Amount hits are taken the shield hides
 * and a cooldown runs. When that cooldown ends it reactivates the shield by calling ExecuteSkill.
 * The shield is created on the first UpdateSkillAttribute and reused after that.
 * HandleShieldPreventDamage is the entry point damage code calls, and its return value says
 * whether the hit was blocked; OnHitTarget and OnTargetLeave do nothing.
 */
using AudioSystem;
using BulletSystem;
using CombatSystem;
using EnemySystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class ManaShieldController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;

        private EffectOnCollideController _effectOnCollideController;

        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId;

        private bool _isOnCooldown;

        private RefStruct _refStruct;

        /// <summary>
        /// Created once and not released here; ResetVariable only deactivates it.
        /// </summary>
        private GameObject _manaShieldGameObject;

        /// <summary>
        /// Hits absorbed since the shield last activated.
        /// </summary>
        private int _currentHit;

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

            // The first call builds the shield at the pivot's local origin, hidden, then activates
            // it at once through HandleSkill without setting the cooldown flag.
            if (_manaShieldGameObject == null)
            {
                var playerPosition = CombatHelper.GetPlayerPositionVector2();

                _manaShieldGameObject =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name,
                        playerPosition);

                _manaShieldGameObject.transform.SetParent(_refStruct.refGameObject.transform);

                _manaShieldGameObject.transform.localPosition =
                    Vector3.zero;

                _manaShieldGameObject.SetActive(false);

                HandleSkill();
            }
            else
            {
                // An upgrade while the shield is up resets its size and reapplies the new Size
                // multiplier; an inactive shield gets Size applied when HandleSkill next activates
                // it.
                if (_manaShieldGameObject.activeSelf)
                {
                    var damageEffectController = _manaShieldGameObject.GetComponent<DamageEffectController>();

                    damageEffectController.ResetSize();

                    _manaShieldGameObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
                }
            }
        }

        /// <summary>
        /// Unlike the other skills this starts no cooldown. The flag set here is cleared only by
        /// the timer started when the shield breaks, or by ResetVariable. Called while the shield
        /// is active, it just sets the flag.
        /// </summary>
        public void ExecuteSkill()
        {
            if (_isOnCooldown)
            {
                return;
            }

            _isOnCooldown = true;

            HandleSkill();
        }

        /// <summary>
        /// Hides the shield first, so HandleShieldPreventDamage returns false for every hit until
        /// it comes back.
        /// </summary>
        private void StartCooldown(float duration = -1)
        {
            _manaShieldGameObject.SetActive(false);

            var baseCooldown = _skillAttribute.MainAttribute.Cooldown -
                               _skillAttribute.MainAttribute.Cooldown *
                               PlayerDataManager.Instance
                                   .GetCurrentBonusCooldown();

            if (duration != -1)
            {
                baseCooldown = duration;
            }

            // The callback clears the flag before calling ExecuteSkill; otherwise ExecuteSkill
            // would return at once and the shield would stay down.
            _cooldownLeanTweenId = LeanTween.delayedCall(baseCooldown, () =>
            {
                _isOnCooldown = false;

                ExecuteSkill();
            }).id;
        }

        private void HandleSkill()
        {
            if (_manaShieldGameObject.activeSelf)
            {
                return;
            }

            // Resetting the count here gives each activation a full Amount of hits.
            _currentHit = 0;

            _manaShieldGameObject.transform.localScale *= _skillAttribute.MainAttribute.Size;

            _manaShieldGameObject.SetActive(true);

            SingletonMonoBehaviour<AudioController>.Instance
                .PlayOneShotSfx(Globals.SfxPlayerShieldOn, ConstantData.player.transform);
        }

        /// <summary>
        /// Trace with Amount 3. Calls one and two see 0&lt;3 with 1&lt;3 and 1&lt;3 with 2&lt;3,
        /// play the getting-hit sound and return true. Call three sees 2&lt;3 but 3&lt;3 is false,
        /// so it plays the shield-off sound, starts the cooldown and returns true. With Amount 0
        /// the first call plays nothing, starts the cooldown and returns false.
        /// </summary>
        public bool HandleShieldPreventDamage()
        {
            if (_manaShieldGameObject == null)
            {
                return false;
            }

            if (!_manaShieldGameObject.activeSelf)
            {
                return false;
            }

            var isStillExceedsTotalHit = _currentHit < _skillAttribute.MainAttribute.Amount;

            var theLastIsExceedsHit = _currentHit + 1 < _skillAttribute.MainAttribute.Amount;

            _currentHit++;

            if (isStillExceedsTotalHit)
            {
                SingletonMonoBehaviour<AudioController>.Instance
                    .PlayOneShotSfx(
                        theLastIsExceedsHit
                            ? Globals.SfxPlayerShieldGettingHit
                            : Globals.SfxPlayerShieldOff,
                        ConstantData.player.transform);
            }

            // Starting the cooldown on the last absorbed hit hides the shield before the next
            // call.
            if (!theLastIsExceedsHit)
            {
                StartCooldown();
            }

            return isStillExceedsTotalHit;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// Keeping the shield object means a later UpdateSkillAttribute takes the reuse branch; the
        /// shield then stays hidden until ExecuteSkill runs.
        /// </summary>
        public void ResetVariable()
        {
            if (_manaShieldGameObject != null)
            {
                _manaShieldGameObject.SetActive(false);
            }

            _currentHit = 0;

            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _isOnCooldown = false;
        }
    }
}
