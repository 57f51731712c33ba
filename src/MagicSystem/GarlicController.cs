/*
 * Keeps one pooled damage aura attached to the player and refreshes it on each cast. The aura is
 * created once and parented to a reference object that follows the player through a parent
 * constraint. After that it is switched on or resized, never spawned again. OnHitTarget and
 * OnTargetLeave keep a list of the non-boss actors inside the aura. Each cast applies the
 * configured ailment to that list, while damage over time is dealt on every hit report, bosses
 * included.
 */
using System.Collections.Generic;
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class GarlicController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private RefStruct _refStruct;
        /// <summary>
        /// Actors currently inside the aura, with no duplicates and no bosses.
        /// </summary>
        private List<GameObject> _currentEnemiesHitList = new();
        private GameObject _galicGameObject;
        private bool _isOnCooldown;
        private int _cooldownLeanTweenId;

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
            // ResetVariable only deactivates the aura, so it is created the first time and reused
            // after that.
            if (_galicGameObject == null)
            {
                var playerPosition = CombatHelper.GetPlayerPositionVector2();
                _galicGameObject = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, playerPosition);
                _galicGameObject.transform.SetParent(_refStruct.refGameObject.transform);
                _galicGameObject.transform.localPosition = Vector3.zero;
                _galicGameObject.SetActive(false);
            }
            // There is no start-up delay here: gaining or upgrading the skill casts at once unless
            // a cooldown is still running.
            ExecuteSkill();
        }

        public void ExecuteSkill()
        {
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }

        private void HandleSkill()
        {
            // An active aura is first returned to its base size with ResetSize, so repeated casts
            // apply Size once instead of compounding it. Size 1.5 gives 1.5 times the base every
            // time.
            if (_galicGameObject.activeSelf)
            {
                _galicGameObject.GetComponent<DamageEffectController>().ResetSize();
                _galicGameObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
            }
            else
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerGarlicOn);
                SetActive();
            }
            HandlePush();
        }

        /// <summary>
        /// Multiplies the current local scale and then enables the aura. Setup registers this
        /// controller as the owner of the aura's hits.
        /// </summary>
        private void SetActive()
        {
            _galicGameObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
            _galicGameObject.SetActive(true);
            _galicGameObject.GetComponent<DamageEffectController>().Setup(this);
        }

        private void HandlePush()
        {
            if (_galicGameObject == null) return;
            // The hit sound plays once per cast when at least one actor is inside, not once per
            // actor.
            if (_currentEnemiesHitList.Count > 0) AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerGarlicGettingHit);
            foreach (var enemyGameObject in _currentEnemiesHitList)
            {
                _effectOnCollideController.HandleAilment(enemyGameObject.GetComponent<IDebuffs>());
            }
        }

        private void StartCooldown(float duration = -1)
        {
            var cooldownDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown());
            if (duration != -1) cooldownDuration = duration;
            _cooldownLeanTweenId = LeanTween.delayedCall(cooldownDuration, () =>
            {
                _isOnCooldown = false;
            }).id;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Colliders tagged as bullets and objects without an IActor are ignored.
            if (targetGameObject.transform.CompareTag(Globals.BulletTag)) return;
            var isGetActor = targetGameObject.GetComponent<IActor>();
            if (isGetActor == null) return;
            if (!_currentEnemiesHitList.Contains(targetGameObject) && !isGetActor.IsBoss())
            {
                _currentEnemiesHitList.Add(targetGameObject);
            }
            _effectOnCollideController.OnDamageOvertimeHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            if (_currentEnemiesHitList.Contains(targetGameObject))
            {
                _currentEnemiesHitList.Remove(targetGameObject);
            }
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            if (_galicGameObject != null)
            {
                _galicGameObject.SetActive(false);
            }
            // A new list drops every tracked actor before the aura is reused.
            _currentEnemiesHitList = new List<GameObject>(); 
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
