/*
 * Thunder strike skill. Each ready cast finds up to Amount nearest enemies, drops an effect on
 * each one within vision range, applies the hit at once through EffectOnCollideController, and
 * then plays one sound. A LeanTween delayed call clears the cooldown flag. UpdateSkillAttribute
 * must run before ExecuteSkill, because both the cooldown and the targeting read the attribute.
 */
using AudioSystem;
using CombatSystem;
using FactorySystem;
using UnityEngine;
using QFSW.MOP2;
using Utilities;

namespace SkillSystem
{
    public class ThunderStrikeController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;
        
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;

        private void Awake()
        {
            // Needs EffectOnCollideController on the same GameObject. This controller registers as
            // the owner here, before any attribute arrives.
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // Only the first attribute after creation or ResetVariable starts the
            // Globals.DelaySkillWorking wait; later upgrades just swap the values.
            var isStartCooldown = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (isStartCooldown)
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

        /// <summary>
        /// The default of -1 means the skill cooldown reduced by the player's bonus fraction:
        /// Cooldown 4 with a bonus of 0.25 gives 4 − 1 = 3 seconds. Any other duration replaces
        /// that value.
        /// </summary>
        private void StartCooldown(float duration = -1)
        {
            float timeReduce = _skillAttribute.MainAttribute.Cooldown;
            timeReduce -= _skillAttribute.MainAttribute.Cooldown * PlayerSystem.PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1)
            {
                timeReduce = duration;
            }
            _cooldownLeanTweenId = LeanTween.delayedCall(timeReduce, () =>
            {
                _isOnCooldown = false;
            }).id;
        }

        private void HandleSkill()
        {
            var nearestEnemyList = FactoryController.instance
                .GetMultipleNearestEnemyEntity(ConstantData.player, _skillAttribute.MainAttribute.Amount);
            foreach (var enemy in nearestEnemyList)
            {
                // Skips inactive enemies, enemies without IActor, and enemies beyond visionRadius
                // from the player.
                if(enemy.activeSelf == false) continue;
                
                var currentActor = enemy.GetComponent<IActor>();
                if(currentActor == null) continue;
                
                if (Vector2.Distance(enemy.transform.position, CombatHelper.GetPlayerPositionVector2())
                    > ConstantData.visionRadius)
                    continue;
                
                var currentObject = MasterObjectPoolerHelper.GetNewObject(
                    skillPrefab.name, enemy.transform.position);
                var damageEffectController = currentObject.GetComponent<DamageEffectController>();
                damageEffectController.OnStayAnimation();
                // The hit is applied right away with main damage; it does not wait for a
                // collision.
                OnHitTarget(enemy, currentObject);
            }

            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(
                Globals.SfxPlayerThunderMagic, ConstantData.player.transform);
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
            // Cancelling the tween stops an old callback from clearing the cooldown later. The
            // null attribute makes the next UpdateSkillAttribute start the initial delay again.
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
