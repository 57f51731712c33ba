/*
 * Throws one pooled shield projectile at the nearest enemy, with a cooldown between throws.
 * Attribute setup and cooldown work as follows: the first UpdateSkillAttribute after no attribute
 * arms a startup delay, and each ExecuteSkill outside the cooldown restarts the timer before
 * firing. The target position is given to the shield as it spawns. Hits go through the collision
 * effect controller, and a particle effect plays only when that controller reports the hit as
 * handled.
 */
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace WeaponSystem
{
    public class ShieldAttackController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject attackPrefab;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private RefStruct _refStruct;
        
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            // True only when no attribute is stored yet, so only first setup or setup after
            // ResetVariable starts the startup delay.
            var isHaveInit = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (isHaveInit)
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
            StartCooldown();
            HandleSkill();
        }
        
        private void StartCooldown(float duration = -1)
        {
            // The bonus fraction cuts the cooldown: 4 seconds with a bonus of 0.5 gives 4 - 2 = 2
            // seconds, unless a duration other than -1 overrides it.
            var calculateCooldown = _skillAttribute.MainAttribute.Cooldown -
                                    (_skillAttribute.MainAttribute.Cooldown *
                                     PlayerDataManager.Instance.GetCurrentBonusCooldown());
            if (duration != -1)
            {
                calculateCooldown = duration;
            }
            _cooldownLeanTweenId = LeanTween.delayedCall(calculateCooldown,
                () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            var cacheTransform = _refStruct.refGameObject.transform;
            
            var currentTargetVector2 = CombatHelper.GetNearestEnemyVector2();
            // A zero vector means no enemy was found; the cooldown has already started by this
            // point.
            if (currentTargetVector2 == Vector2.zero)
            {
                return;
            }
            
            cacheTransform.rotation = CombatHelper.GetRotationToTarget(cacheTransform.position, currentTargetVector2);
            
            var currentRotation = cacheTransform.rotation;
            SpawnBullet(currentRotation, currentTargetVector2);
            
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerShootsShield, ConstantData.player.transform);
        }

        private void SpawnBullet(Quaternion rotation, Vector2 targetPosition)
        {
            var bullet = MasterObjectPooler.Instance.GetObject(attackPrefab.name);
            bullet.GetComponent<PlayerShieldController>().SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed);
            // SetupShield receives the target position as it was when the shield was thrown.
            bullet.GetComponent<PlayerShieldController>().SetupShield(targetPosition);
            bullet.transform.position = ConstantData.playerAngleRefGameObject.transform.position;
            bullet.transform.rotation = rotation;
        }
        
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // The particle effect spawns only when HandleOnHitTarget returns true.
            if (_effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet))
            {
                MaterialManager.Instance.SpawnParticleEffect(ParticleEnum.Shied, targetGameObject.transform.position);
            }
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            _skillAttribute = null;
            // Cancelling the timer and clearing the flag lets the next setup start its own startup
            // delay.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
