/*
 * Spawns one lightning field per cast at the player, aimed at the nearest enemy and moving as a
 * player bullet, while a child DamageEffectController deals damage over time to actors inside it.
 * Each live field is tracked in a FIFO queue together with the LeanTween timer that releases it
 * back to its pool, so several casts can overlap. UpdateSkillAttribute must precede ExecuteSkill.
 * ResetVariable releases every queued field, cancels the cooldown and clears the attribute.
 */
using System.Collections.Generic;
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class LightningFieldController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private float baseDuration;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;

        /// <summary>
        /// This holds the fields in spawn order: OnFinishSkill removes from the front and OnReset
        /// empties the whole queue.
        /// </summary>
        private Queue<LightningFieldStruct> _lightningFieldStructQueue = new Queue<LightningFieldStruct>();

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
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
            // The lifetime grows with Amount: baseDuration 2 and Amount 3 give 6 seconds, which is
            // used for both the bullet and the release timer.
            var durationSkill = baseDuration * _skillAttribute.MainAttribute.Amount;
            var newObject =
                MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());

            var rotation =
                CombatHelper.GetRotationToTarget(newObject.transform.position,
                    CombatHelper.GetNearestEnemyVector2());

            // The scale is assigned rather than multiplied, and it is derived as Size / 1.2, so
            // Size 1.2 gives 1. The Vector2 converts to a Vector3 with z = 0.
            newObject.transform.localScale = _skillAttribute.MainAttribute.Size / 1.2f * Vector2.one;
            newObject.transform.rotation = rotation;

            var bullet = newObject.GetComponent<BulletSystem.PlayerBulletController>();
            // The owner is null here; hits are reported through the child DamageEffectController,
            // which is set up below with this controller as its owner.
            bullet.SetupPlayerBullet(null, _skillAttribute.MainAttribute.Speed, durationSkill);

            var lightningField = newObject.GetComponentInChildren<DamageEffectController>();
            lightningField.Setup(this, 0, true);

            var lightningFieldStruct = new LightningFieldStruct
            {
                poolableMonoBehaviour = newObject.GetComponent<PoolableMonoBehaviour>(),
                skillLeanTweenId = LeanTween.delayedCall(durationSkill, OnFinishSkill).id
            };

            _lightningFieldStructQueue.Enqueue(lightningFieldStruct);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerLightningField, ConstantData.player.transform);
        }

        private void OnFinishSkill()
        {
            if (_lightningFieldStructQueue.Count <= 0)
            {
                return;
            }

            // This takes the oldest field, which is also the one whose timer fires first as long
            // as every queued field has the same duration.
            var lightningStruct = _lightningFieldStructQueue.Dequeue();
            LeanTweenHelper.CheckAndCancelLeanTween(lightningStruct.skillLeanTweenId);
            lightningStruct.poolableMonoBehaviour.Release();
        }

        private void OnReset()
        {
            if (_lightningFieldStructQueue.Count <= 0)
            {
                return;
            }

            // The loop iterates and the queue is cleared afterwards, instead of dequeuing inside
            // the loop, so the queue is not modified during the foreach.
            foreach (var lightningFieldStruct in _lightningFieldStructQueue)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(lightningFieldStruct.skillLeanTweenId);
                lightningFieldStruct.poolableMonoBehaviour.Release();
            }

            _lightningFieldStructQueue.Clear();
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Bullets, non-actors and actors that currently cannot take damage are ignored before
            // damage over time is applied.
            if (targetGameObject.transform.CompareTag(Globals.BulletTag))
            {
                return;
            }

            var target = targetGameObject.GetComponent<IActor>();

            if (target == null)
            {
                return;
            }

            if (!target.CanTakeDamage())
            {
                return;
            }

            _effectOnCollideController.OnDamageOvertimeHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            // This releases every active field, not only the oldest one.
            OnReset();

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _skillAttribute = null;

            _isOnCooldown = false;
        }
    }
}
