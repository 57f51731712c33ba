/*
 * Fires pooled projectiles from the player toward the nearest enemies each time the skill is cast
 * off cooldown. UpdateSkillAttribute must run before ExecuteSkill, because the cooldown and
 * targeting both read the stored SkillAttribute. Hit and leave reports from the projectiles go to
 * the shared EffectOnCollideController. The _isOnCooldown flag is the only gate on casting; a
 * LeanTween delayed call clears it, and its id is kept so ResetVariable can cancel it.
 */
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class FireBallController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        /// <summary>
        /// A null attribute before this call means the skill was just gained or reset, so casting
        /// is blocked for Globals.DelaySkillWorking. Later upgrades only swap the attribute and
        /// leave a running cooldown alone.
        /// </summary>
        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            var isNullSkill = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (isNullSkill)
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

        /// <summary>
        /// The default -1 selects the attribute cooldown reduced by the player's bonus fraction:
        /// Cooldown 10 with bonus 0.2 gives 10 - 2 = 8 seconds. Any other value is used as given.
        /// </summary>
        private void StartCooldown(float duration = -1)
        {
            var cooldownDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown());
            if (duration != -1) cooldownDuration = duration;
            _cooldownLeanTweenId = LeanTween.delayedCall(cooldownDuration, () =>
            {
                _isOnCooldown = false;
            }).id;
        }
        
        private void HandleSkill()
        {
            var earthPosition = CombatHelper.GetPlayerPositionVector2();
            // Asks for Amount targets, but enemies beyond the vision radius are skipped, so fewer
            // projectiles than Amount may spawn.
            var nearestEnemiesMainAttackVector2 = CombatHelper.GetMultipleNearestEnemyVector2(_skillAttribute.MainAttribute.Amount);
            foreach (var nearestEnemiesVector2 in nearestEnemiesMainAttackVector2)
            {
                if (Vector2.Distance(nearestEnemiesVector2, CombatHelper.GetPlayerPositionVector2()) > ConstantData.visionRadius) continue;
                var firePosition = nearestEnemiesVector2;
                var newRotation = CombatHelper.GetRotationToTarget(earthPosition, firePosition);
                var currentBullet = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
                currentBullet.GetComponent<BulletSystem.PlayerBulletController>().SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed);
                // The projectile is taken from the pool at the player position and then moved to
                // the player angle reference object. Its rotation still aims from the player
                // position to the enemy.
                currentBullet.transform.position = ConstantData.playerAngleRefGameObject.transform.position;
                currentBullet.transform.rotation = newRotation;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerFireMagic, ConstantData.player.transform);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
