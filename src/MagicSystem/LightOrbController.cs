/*
 * Launches a ring of zigzagging orbs around a reference object driven by a parent constraint, once
 * per cooldown. Each orb is placed on a circle of radius distanceFromPlayer, turned to an even
 * angular step offset by baseAngle, and given its zigzag parameters. UpdateSkillAttribute must
 * precede ExecuteSkill, and the first call arms an initial Globals.DelaySkillWorking delay.
 * ResetVariable removes the constraint source and cancels the cooldown.
 */
using AudioSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class LightOrbController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;

        [SerializeField] private float baseAngle;
        [SerializeField] private float baseDuration;
        [SerializeField] private float angleChange;
        [SerializeField] private float durationBeforeChangeAngle;
        [SerializeField] private float distanceFromPlayer;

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
            // This runs on every update and pairs with HandleRemoveSource in ResetVariable.
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            var isNull = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            if (isNull)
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

        private void StartCooldown(float duration = -1f)
        {
            // The cooldown is shortened by the player's bonus fraction: for example, 4 with 0.25
            // gives 3. A non-default duration replaces this value.
            var cooldown = _skillAttribute.MainAttribute.Cooldown -
                           _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance
                               .GetCurrentBonusCooldown();

            if (duration != -1f)
            {
                cooldown = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(cooldown, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            var playerRefPoint = _refStruct.refGameObject.transform;
            var total = _skillAttribute.MainAttribute.Amount;
            // This sets an even angular step between the orbs: Amount 4 gives 90 degrees.
            var rotateAngle = 360 / total;
            for (var i = 0; i < total; i++)
            {
                var newObject = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, playerRefPoint.position);
                newObject.transform.position = playerRefPoint.position;
                // The rotation is relative to the reference object's rotation, so the ring turns
                // with it. With baseAngle 45 and four orbs, the orbs face 45, 135, 225 and 315
                // degrees from it.
                newObject.transform.rotation = playerRefPoint.rotation * Quaternion.Euler(new Vector3(0, 0,
                    baseAngle + rotateAngle * i));
                // Moving each orb along its own up axis after rotating it puts it on the ring
                // instead of stacking it on the centre.
                newObject.transform.position += newObject.transform.up * distanceFromPlayer;
                // The zigzag duration scales with Amount: baseDuration 1.5 with five orbs gives
                // 7.5 seconds, so more orbs also live longer.
                newObject.GetComponent<BulletSystem.ZigZagBulletController>().Setup(this,
                    baseDuration * _skillAttribute.MainAttribute.Amount,
                    angleChange,
                    durationBeforeChangeAngle);
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerThrowMagic, ConstantData.player.transform);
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
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            
            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _isOnCooldown = false;
        }
    }
}
