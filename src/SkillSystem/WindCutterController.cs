/*
 * Wind cutter skill. Each ready cast fires one pooled bullet from the player toward each of up to
 * Amount nearest enemy positions, then plays one sound. Damage is not dealt at cast time; the
 * bullet's hits come back through OnHitTarget into EffectOnCollideController, where the pierce,
 * chain and release rules apply. The cooldown uses the same LeanTween flag pattern as the other
 * skills.
 */
using System;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using UnityEngine;
using QFSW.MOP2;
using Utilities;
using Random = UnityEngine.Random;

namespace SkillSystem
{
    public class WindCutterController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;

        private void Awake()
        {
            // Registering this controller as the bullet owner lets EffectOnCollideController hand
            // it back when a bullet chains.
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // The first attribute after creation or ResetVariable starts the
            // Globals.DelaySkillWorking delay instead of letting the skill fire at once.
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
        /// -1 selects the bonus-reduced cooldown: Cooldown 2 with a bonus of 0.1 gives 1.8 seconds.
        /// Any other value is used as it is.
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
            // The player position is read once, so every bullet in this cast starts and aims from
            // the same point.
            var playerPositionVector2 = CombatHelper.GetPlayerPositionVector2();
            var nearestEnemyList = CombatHelper
                .GetMultipleNearestEnemyVector2(_skillAttribute.MainAttribute.Amount);
            foreach (var nearestEnemy in nearestEnemyList)
            {
                var currentBullet = MasterObjectPoolerHelper.GetNewObject(
                    skillPrefab.name,
                    CombatHelper.GetPlayerPositionVector2());
                var currentBulletController = currentBullet.GetComponent<PlayerBulletController>();
                // This controller is passed as the owner, so the bullet's hits are routed to
                // OnHitTarget below.
                currentBulletController.SetupPlayerBullet(
                    this,
                    _skillAttribute.MainAttribute.Speed,
                    5f);
                
                var newRotation = CombatHelper.GetRotationToTarget(playerPositionVector2, nearestEnemy);
                
                currentBullet.transform.position = playerPositionVector2;
                currentBullet.transform.rotation = newRotation;
                // Size multiplies the object's current scale.
                currentBullet.transform.localScale *= _skillAttribute.MainAttribute.Size;
            }
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(
                Globals.SfxPlayerWindMagic, ConstantData.player.transform);
        }
        
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // damageIndex is not passed on, so every hit uses main damage.
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            // Cancelling the tween keeps a stale callback from clearing the flag, and the null
            // attribute brings back the initial delay on the next update.
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
