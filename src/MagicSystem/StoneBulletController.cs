/*
 * Fires one pooled bullet from the player toward the nearest enemy and, when it lands a hit,
 * bursts it into a ring of smaller bullets around the target. The aim comes from a reference
 * object held by a parent constraint: HandleSkill rotates that object toward the enemy and copies
 * its rotation to the bullet. OnHitTarget tells the two stages apart by damageIndex, so only the
 * main bullet's hit spawns the ring. The ring's hits are only passed on to the
 * EffectOnCollideController. A LeanTween delayed call clears the cooldown flag.
 */
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.Animations;
using Utilities;

namespace MagicSystem
{
    public class StoneBulletController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] GameObject skillPrefab;
        [SerializeField] GameObject secondPrefab;
        [SerializeField] float startAngle;
        /// <summary>
        /// Number of fragments in the second-stage ring; it also sets their spacing, 360 /
        /// projectileCount.
        /// </summary>
        [SerializeField] int projectileCount;
        [SerializeField] float distance;
        
        EffectOnCollideController _effectOnCollideController;
        SkillAttribute _skillAttribute;
        RefStruct _refStruct;
        /* COOLDOWN VARIABLE */
        int _cooldownLeanTweenId;
        bool _isOnCooldown;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            // The first update after creation or after ResetVariable arms a start-up cooldown of
            // Globals.DelaySkillWorking.
            var oldSkillAttribute = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (oldSkillAttribute)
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

        void StartCooldown(float duration = -1)
        {
            // Cooldown 6 with bonus 0.5 gives 3 seconds; any duration other than -1 replaces it.
            var totalDuration = _skillAttribute.MainAttribute.Cooldown - _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) totalDuration = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(totalDuration,
                () => { _isOnCooldown = false; }).id;
        }

        void HandleSkill()
        {
            var newMagic = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
            var currentController = newMagic.GetComponent<PlayerBulletController>(); 
            currentController.SetupPlayerBullet(this,_skillAttribute.MainAttribute.Speed, 5, null);

            var playerGameObject = _refStruct.refGameObject.transform;
            var target = CombatHelper.GetNearestEnemyVector2();
            // Turns the reference object toward the nearest enemy's position. The bullet then
            // takes that rotation, so it launches straight at the target.
            var targetAngleQuaternion = CombatHelper.GetRotationToTarget(playerGameObject.position, target);
            var targetAngle = targetAngleQuaternion;
            playerGameObject.rotation = targetAngle;
            var referenceRotation = playerGameObject.rotation;
            // Places the bullet at ConstantData.playerAngleRefGameObject, replacing the player
            // position the pool spawned it at.
            newMagic.transform.position = ConstantData.playerAngleRefGameObject.transform.position;
            newMagic.transform.rotation = referenceRotation;
            // update size
            newMagic.transform.localScale *= _skillAttribute.MainAttribute.Size;
            // play sfx
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerFireMagic, ConstantData.player.transform);
        }

        public void HandleSecondPart(Vector2 position)
        {
            // projectileCount 6 gives fragments 60 degrees apart, starting at startAngle.
            float anglePerProjectile = 360f / projectileCount;

            for (int projectileIndex = 0; projectileIndex < projectileCount; projectileIndex++)
            {
                // add projectile
                GameObject newSecondProjectile = MasterObjectPoolerHelper.GetNewObject(secondPrefab.name, position);
                // Unlike the main bullet, each fragment is set up with ConstantData.entityHolder
                // and a trailing 1, which matches case 1 in OnHitTarget.
                newSecondProjectile.GetComponent<PlayerBulletController>().SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5, ConstantData.entityHolder, 1);
                newSecondProjectile.transform.rotation = Quaternion.Euler(new Vector3(0, 0, startAngle + anglePerProjectile * projectileIndex));
                // Moves each fragment by distance along its own up axis in world space, so the
                // ring starts around the hit point rather than on it.
                newSecondProjectile.transform.Translate(newSecondProjectile.transform.up * distance, Space.World);
            }
        }
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            switch (damageIndex)
            {
                case 0:
                    // Only a hit that the collide controller accepts spawns the rock particle and
                    // the fragment ring; a rejected hit ends here.
                    if (!_effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet)) return;
                    MaterialManager.Instance.SpawnParticleEffect(ParticleEnum.Rock, targetGameObject.transform.position);
                    HandleSecondPart(targetGameObject.transform.position);
                    break;
                case 1:
                    // Fragment hits pass their index on and never spawn another ring, so the split
                    // happens once per main-bullet hit.
                    _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, damageIndex);
                    break;
            }
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            // Removes the constraint source added in UpdateSkillAttribute and clears the cooldown,
            // so a new attribute starts fresh.
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
