/*
 * Throws one boomerang projectile toward each of the nearest enemies, up to Amount, and turns a
 * projectile around on a hit. HandleSkill gets the nearest enemy positions from CombatHelper,
 * spawns a pooled bullet at the player for each position, aims it at its target and scales it by
 * Size. OnHitTarget passes the hit to EffectOnCollideController. When that reports an enemy hit
 * and the bullet's hit count reads 1, it rotates the bullet 180 degrees. Cooldown handling starts
 * with an initial Globals.DelaySkillWorking delay after the first setup and later waits a cooldown
 * shortened by the player's bonus.
 */
using System.Collections.Generic;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class WindBoomerangController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;

        /// <summary>
        /// Passed as the third argument to every bullet's SetupPlayerBullet.
        /// </summary>
        [SerializeField]
        private float bulletDuration;


        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId = 0;
        private bool _isOnCooldown;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // A null attribute marks a first setup, including the first setup after ResetVariable.
            bool isFirstSetup = _skillAttribute == null;

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            if (isFirstSetup)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }

        public void ExecuteSkill()
        {
            if (_isOnCooldown)
            {
                return;
            }

            _isOnCooldown = true;
            // The cooldown restarts before HandleSkill runs, whatever the number of targets it
            // then finds.
            StartCooldown();

            HandleSkill();
        }

        #region Skill Logic

        private void StartCooldown(float duration = -1)
        {
            // For example, a cooldown of 6 with a bonus of 0.5 gives 6 - 3 = 3 seconds.
            float currentDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown *
                PlayerDataManager.Instance.GetCurrentBonusCooldown());
            
            // -1 selects the computed duration; the initial delay replaces it.
            if (duration != -1)
            {
                currentDuration = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(currentDuration, () => _isOnCooldown = false).id;
        }

        private void HandleSkill()
        {
            // Sampled once; every bullet is placed here and aimed from here, which replaces the
            // position the bullet was fetched at.
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();

            List<Vector2> targetPositionList =
                CombatHelper.GetMultipleNearestEnemyVector2(_skillAttribute.MainAttribute.Amount);

            // The number of bullets follows the number of positions returned, not Amount directly.
            foreach (var targetPosition in targetPositionList)
            {
                GameObject nextBullet =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
                nextBullet.GetComponent<PlayerBulletController>()
                    .SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, bulletDuration);

                // Each bullet faces its own target from the shared player position.
                Quaternion rotation = CombatHelper.GetRotationToTarget(playerPosition, targetPosition);

                nextBullet.transform.position = playerPosition;
                nextBullet.transform.rotation = rotation;
                nextBullet.transform.localScale *= _skillAttribute.MainAttribute.Size;
            }

            // One sound per cast, played after all bullets have spawned.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerWindSpinMagic, ConstantData.player.transform);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet,
            int damageIndex = 0)
        {
            // The returned flag tells whether the hit counted as an enemy hit; only then is
            // turning considered.
            bool isHitEnemy = _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);

            // Only a hit count of exactly 1 turns the bullet, so one heading at 30 degrees turns
            // to 210 degrees on that hit and keeps its direction on later hits.
            if (isHitEnemy &&
                currentBullet.GetComponent<PlayerBulletController>().GetCurrentHitCount() == 1)
            {
                currentBullet.transform.rotation *= Quaternion.Euler(new Vector3(0, 0, 180));
            }
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            // Clearing the attribute makes the next UpdateSkillAttribute apply the initial delay
            // again.
            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }

        #endregion
    }
}
