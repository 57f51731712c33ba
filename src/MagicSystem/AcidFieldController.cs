/*
 * Launches Amount projectiles from the player toward random points around them, and leaves a
 * damaging puddle where each one lands. ExecuteSkill is gated by a cooldown flag that a LeanTween
 * delayed call clears. UpdateSkillAttribute must run first, because the cooldown and the spawn
 * count read _skillAttribute. Puddle hits come back through the IBulletOwner methods to the
 * EffectOnCollideController on the same object. ResetVariable cancels pending tweens and clears
 * the attribute, so the next update counts as a first pickup.
 */
using System.Collections.Generic;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class AcidFieldController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private GameObject spawnObjectPrefab;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        /// <summary>
        /// Ids of the per-projectile landing callbacks; they build up across casts and are
        /// cancelled and cleared only in ResetVariable.
        /// </summary>
        private List<int> _moveMagicLeanTweenId = new();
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
            // A null attribute means the skill was just acquired or was reset, so the first cast
            // is held back by Globals.DelaySkillWorking.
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
            // The bonus is applied as a fraction of the base: a base of 10 with a bonus of 0.2
            // gives 10 - 10 * 0.2 = 8 seconds. Any duration other than the -1 default replaces
            // this value outright.
            float actualSkillCooldown = _skillAttribute.MainAttribute.Cooldown -
                                        _skillAttribute.MainAttribute.Cooldown *
                                        PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) actualSkillCooldown = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(actualSkillCooldown, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            // One point per Amount, each drawn between distance 0 and the vision radius of the
            // player.
            List<Vector2> allSpawnPositions =
                CombatHelper.GetRandomPositionAroundPlayer(_skillAttribute.MainAttribute.Amount, 0,
                    ConstantData.visionRadius);

            foreach (Vector2 spawnPosition in allSpawnPositions)
            {
                var currentBullet =
                    MasterObjectPooler.Instance.GetObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
                BulletToPositionController currentBulletController =
                    currentBullet.GetComponent<BulletToPositionController>();
                currentBulletController.Setup(spawnPosition);

                // Each callback captures its own spawnPosition and bullet, so each puddle appears
                // where its projectile was sent once that bullet's travel duration has elapsed.
                _moveMagicLeanTweenId.Add(LeanTween.delayedCall(currentBulletController.GetDuration(), () =>
                {
                    MasterObjectPooler.Instance.GetObject(spawnObjectPrefab.name, spawnPosition)
                        .GetComponent<DamageEffectController>().Setup(this);
                    currentBulletController.HandleRelease();
                }).id);
            }

            // The sound plays once per cast, not once per projectile.
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerPuddleMagic, ConstantData.player.transform);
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
            // Reset lean tween id
            foreach (int leanTweenId in _moveMagicLeanTweenId) LeanTweenHelper.CheckAndCancelLeanTween(leanTweenId);
            _moveMagicLeanTweenId = new List<int>();

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
