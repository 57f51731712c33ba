/*
 * Fires one ring of pooled arrows around a reference object that a parent constraint keeps tied to
 * the player, and each arrow is later handed a small random turn. Awake creates the reference
 * object and its constraint. UpdateSkillAttribute adds the constraint source and stores the
 * attribute, and ResetVariable removes the source again. ExecuteSkill spawns the whole ring at
 * once, with no coroutine, and starts a cooldown that a LeanTween delayed call clears. Hits from
 * the arrows go to the attached EffectOnCollideController.
 */
using System;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using UnityEngine.Animations;
using Utilities;

namespace MagicSystem
{
    public class SparkArrowController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] GameObject skillPrefab;
        [SerializeField] float distanceFromPlayer;
        [SerializeField] float randomAngle;
        [SerializeField] float delayBeforeRotate;
        [SerializeField] float startAngle;

        EffectOnCollideController _effectOnCollideController;
        SkillAttribute _skillAttribute;
        /* COOLDOWN VARIABLE */
        int _cooldownLeanTweenId;
        bool _isOnCooldown;
        /* PARENT CONSTRAINT VARIABLE */
        RefStruct _refStruct;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            // SpawnProjectileSide places the ring using this reference object's position and
            // rotation.
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            // Null only before the first update or after ResetVariable; in that case a start-up
            // cooldown of Globals.DelaySkillWorking is armed.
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
            // With no coroutine handle, this cooldown flag is the only guard against recasting.
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }

        void StartCooldown(float duration = -1)
        {
            // Cooldown 5 with bonus 0.1 gives 4.5 seconds; any duration other than -1 overrides
            // it.
            var totalDuration = _skillAttribute.MainAttribute.Cooldown - _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) totalDuration = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(totalDuration,
                () => { _isOnCooldown = false; }).id;
        }

        void HandleSkill()
        {
            SpawnProjectileSide();
            // play sfx
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerWindMagic, ConstantData.player.transform);
        }

        public void SpawnProjectileSide()
        {
            int projectileCount = _skillAttribute.MainAttribute.Amount;
            // Amount sets both the count and the spacing: Amount 4 gives arrows 90 degrees apart.
            // With Amount 0 the loop never runs, so the division result goes unused.
            float anglePerProjectile = 360f / projectileCount;

            // Spawn for each amount
            for (int projectileIndex = 0; projectileIndex < projectileCount; projectileIndex++)
            {
                GameObject newFireSpear = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
                var newFireSpearController = newFireSpear.GetComponent<PlayerBulletController>();
                newFireSpearController.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5, null);
                // The next line overwrites the spawn position given to the pool with the reference
                // object's position. The reference rotation is then combined with each arrow's
                // slot angle plus startAngle.
                Transform transform1 = _refStruct.refGameObject.transform;
                newFireSpear.transform.position = transform1.position;
                newFireSpear.transform.rotation = transform1.rotation * Quaternion.Euler(new Vector3(0, 0, startAngle + (anglePerProjectile * projectileIndex)));
                // Moves each arrow outward along its up axis, the way it flies, in world space to
                // start distanceFromPlayer away.
                newFireSpear.transform.Translate(newFireSpear.transform.up * distanceFromPlayer, Space.World);
                // update size
                newFireSpear.transform.localScale *= _skillAttribute.MainAttribute.Size;
                
                // add random angle
                var halfDegree = randomAngle / 2;
                // Each arrow gets its own draw between -randomAngle/2 and randomAngle/2;
                // randomAngle 30 gives up to 15 degrees either way.
                var angleCurrent = UnityEngine.Random.Range(-halfDegree, halfDegree);
                
                // Hands the drawn angle and delayBeforeRotate to the bullet controller, which
                // applies the turn after the delay.
                newFireSpearController.SetDelayInstantRotate(angleCurrent, delayBeforeRotate);
            }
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
            // Undoes the HandleAddSource from UpdateSkillAttribute. Clearing _skillAttribute makes
            // the next update arm the start-up cooldown again.
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
