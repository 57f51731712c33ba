/*
 * Casts a one-shot skill that spawns a pooled effect at the player's position, scaled by the
 * skill's Size, and blocks repeat casts behind a cooldown run as a LeanTween delayed call.
 * UpdateSkillAttribute must run before ExecuteSkill because StartCooldown reads the attribute, and
 * the first update also arms an initial delay of Globals.DelaySkillWorking. Hits and exits
 * reported by the spawned effect are passed to the shared EffectOnCollideController. ResetVariable
 * returns the controller to its unconfigured state.
 */
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class IceBlastController : MonoBehaviour, IPlayerSkill, IBulletOwner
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

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // This is captured before the assignment so that only the first attribute after
            // construction or ResetVariable starts the initial delay. Later upgrades leave a
            // running cooldown untouched.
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
            // The bonus is a fraction taken off the base: Cooldown 10 with bonus 0.2 gives 10 - 2
            // = 8 seconds. This value is computed even when an explicit duration overrides it, so
            // the attribute must already be set.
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
            var newObject =
                MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
            var bullet = newObject.GetComponent<DamageEffectController>();
            bullet.Setup(this, 0, true);

            newObject.transform.localScale *= _skillAttribute.MainAttribute.Size;

            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerIceBlast, ConstantData.player.transform);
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
            // This cancels the pending cooldown call so that it cannot flip _isOnCooldown after
            // the reset.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
