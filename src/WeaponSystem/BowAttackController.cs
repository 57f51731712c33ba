/*
 * Fires a fan of pooled projectiles at the nearest enemy, with a cooldown between volleys.
 * UpdateSkillAttribute stores the attribute and, when none was stored before, starts a startup
 * delay. ExecuteSkill does nothing while the cooldown flag is set; otherwise it restarts the
 * cooldown timer and then aims and spawns bullets. Bullets report hits and exits back through
 * IBulletOwner, which passes them to the collision effect controller. ResetVariable clears the
 * attribute and cancels the pending timer, so the next UpdateSkillAttribute counts as a first
 * setup again.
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
    public class BowAttackController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject attackPrefab;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        /// <summary>
        /// Kept so ResetVariable can cancel the pending delayed call that would otherwise clear the
        /// cooldown flag later.
        /// </summary>
        private int _cooldownLeanTweenId;
        /// <summary>
        /// Set when a volley fires or the startup delay begins, and cleared only by the delayed
        /// call or by ResetVariable.
        /// </summary>
        private bool _isOnCooldown;
        private RefStruct _refStruct;
  
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            // The returned struct holds the parent constraint and the reference object whose
            // transform is rotated to aim each volley.
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            // True only when no attribute is stored yet, on first setup or after ResetVariable, so
            // later upgrades leave any running cooldown alone.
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
            // The cooldown starts before HandleSkill runs, so it is used up even when HandleSkill
            // finds no enemy and spawns nothing.
            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }
        
        private void StartCooldown(float duration = -1)
        {
            // The cooldown shrinks by the bonus fraction: a cooldown of 2 with a bonus of 0.25
            // gives 2 - 0.5 = 1.5 seconds.
            var calculateCooldown = _skillAttribute.MainAttribute.Cooldown -
                                    (_skillAttribute.MainAttribute.Cooldown *
                                     PlayerDataManager.Instance.GetCurrentBonusCooldown());
            // -1 means use the computed cooldown; any other value, such as the startup delay,
            // replaces it.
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
            // A zero vector is taken as no target, so no bullets spawn and no sound plays.
            if (currentTargetVector2 == Vector2.zero)
            {
                return;
            }

            cacheTransform.rotation = CombatHelper.GetRotationToTarget(cacheTransform.position, currentTargetVector2);
            var currentRotation = cacheTransform.rotation;
            
            var bonusAmount = _skillAttribute.MainAttribute.Amount;
            // An Amount of 0 or 1 fires a single bullet straight at the target.
            if (bonusAmount <= 1)
            {
                SpawnBullet(currentRotation);
            }
            else if (bonusAmount % 2 != 0)   // odd number
            {
                // Odd counts put one bullet on the aim line and pair the rest: for Amount 5,
                // halfAmount is 2, giving +angle, +2·angle, -angle and -2·angle.
                SpawnBullet(currentRotation);
                
                bonusAmount--;
                var angle = new Vector3(0, 0, Globals.BowProjectileAngle);
                var halfAmount = bonusAmount / 2;

                for (var i = 0; i < halfAmount; i++)
                {
                    var increaseAngle = angle * (i + 1);
                    SpawnBullet(currentRotation * Quaternion.Euler(increaseAngle));
                }
                for (var i = 0; i < halfAmount; i++)
                {
                    var decreaseAngle = -angle * (i + 1);
                    SpawnBullet( currentRotation * Quaternion.Euler(decreaseAngle));
                }
            }
            else  // even number
            {
                var angle = new Vector3(0, 0, Globals.BowProjectileAngle);
                var halfAmount = bonusAmount / 2;

                // Even counts have no centre bullet; each side starts half a step off the aim
                // line. For Amount 4, bullets go at +angle/2, +3·angle/2, -angle/2 and -3·angle/2.
                var angleToTargetHalf = angle / 2;
                var increaseRotation = currentRotation * Quaternion.Euler(angleToTargetHalf);
                var decreaseRotation = currentRotation * Quaternion.Euler(-angleToTargetHalf);
                for (var i = 0; i < halfAmount; i++)
                {
                    var increaseAngle = angle * i;
                    SpawnBullet(increaseRotation * Quaternion.Euler(increaseAngle));
                }
                for (var i = 0; i < halfAmount; i++)
                {
                    var decreaseAngle = -angle * i;
                    SpawnBullet(decreaseRotation * Quaternion.Euler(decreaseAngle));
                }
            }
            
            // Plays once per volley, whatever the bullet count.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerShootsBow, ConstantData.player.transform);
        }

        private void SpawnBullet(Quaternion rotation)
        {
            // Pooled by prefab name; bullets start at the player angle reference position, not at
            // the aiming object's position.
            var bullet = MasterObjectPooler.Instance.GetObject(attackPrefab.name);
            bullet.GetComponent<PlayerBulletController>().SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed);
            bullet.transform.position = ConstantData.playerAngleRefGameObject.transform.position;
            bullet.transform.rotation = rotation;
        }

        /// <summary>
        /// damageIndex is not used here; hits are passed on to the effect controller.
        /// </summary>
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
            // After this, _skillAttribute is null, so StartCooldown must not run until
            // UpdateSkillAttribute is called again.
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
