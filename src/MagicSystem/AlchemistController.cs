/*
 * Turns up to Amount of the nearest non-boss enemies within the vision radius into a spawned
 * effect and a small meal drop, and removes each of those enemies on the spot. Casting follows the
 * shared pattern: ExecuteSkill sets a flag, StartCooldown schedules a LeanTween call that clears
 * it, and HandleSkill does the work. Nothing is routed through the EffectOnCollideController's hit
 * handling, so the IBulletOwner callbacks are empty. ResetVariable cancels the pending cooldown
 * and clears the attribute, so the next UpdateSkillAttribute counts as a first pickup.
 */
using System.Collections.Generic;
using Assets.Scripts.CollectSystem;
using CombatSystem;
using FactorySystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class AlchemistController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;

        // Cooldown
        private bool _isOnCooldown;

        // Awake is called when the script instance is being loaded
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // With no attribute yet, the first cast waits for Globals.DelaySkillWorking.
            bool isFirstLevel = _skillAttribute == null;

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            // Handle on first time get this weapon
            if (isFirstLevel)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }

        public void ExecuteSkill()
        {
            if (_isOnCooldown) return;

            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }

        private void StartCooldown(float duration = -1)
        {
            // Example: a base cooldown of 6 with a bonus of 0.5 gives 6 - 6 * 0.5 = 3 seconds; a
            // non-default duration overrides it.
            float actualSkillCooldown = _skillAttribute.MainAttribute.Cooldown -
                                        _skillAttribute.MainAttribute.Cooldown *
                                        PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) actualSkillCooldown = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(actualSkillCooldown, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            List<GameObject> getNearestEnemies = FactoryController.instance.GetMultipleNearestEnemyExceptBoss(
                ConstantData.player,
                _skillAttribute.MainAttribute.Amount);
            // A null result ends the cast with no effect, although the cooldown has already
            // started.
            if (getNearestEnemies == null) return;

            foreach (GameObject currentEnemy in getNearestEnemies)
            {
                // Enemies beyond the vision radius are skipped, so fewer than Amount may be
                // converted.
                if (Vector2.Distance(currentEnemy.transform.position, CombatHelper.GetPlayerPositionVector2()) >
                    ConstantData.visionRadius)
                    continue;

                var currentSkillGameObject =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, currentEnemy.transform.position);
                currentSkillGameObject.transform.SetParent(ConstantData.entityHolder);
                currentSkillGameObject.GetComponent<DamageEffectController>().OnStayAnimation();
                
                // The hit and alchemist sounds play only when SpawnMeal reports success; the enemy
                // is removed either way.
                if (ItemDropController.instance.SpawnMeal(MealSize.Small, 100, currentSkillGameObject))
                {
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxEnemiesGetsHit, currentEnemy.transform);
                    AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerAlchemist, currentEnemy.transform);
                }

                // The enemy is taken off the factory's list before it is released back to its
                // pool.
                FactoryController.instance.RemoveEnemyFromListOnRelease(currentEnemy);
                currentEnemy.GetComponent<PoolableMonoBehaviour>().Release();
            }
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        public void ResetVariable()
        {
            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
