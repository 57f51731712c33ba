/*
 * Releases Amount tornado projectiles from the player's position in one burst when an enemy is
 * within attack range. The first UpdateSkillAttribute after creation or a reset starts a
 * Globals.DelaySkillWorking delay. ExecuteSkill is ignored while _isOnCooldown is set, and a
 * LeanTween delayed call clears that flag. Each projectile is parented to the entity holder,
 * scaled by Size and given moveDistance, rotateCount and this controller through
 * SetupWithAngleAndDistance. Hit and leave events come back through OnHitTarget and OnTargetLeave
 * to the EffectOnCollideController.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class TornadoController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;

        /// <summary>
        /// Passed unchanged to every bullet's SetupWithAngleAndDistance; neither Amount nor Size
        /// alters it.
        /// </summary>
        [SerializeField]
        private float moveDistance;

        /// <summary>
        /// Also passed unchanged to SetupWithAngleAndDistance alongside moveDistance.
        /// </summary>
        [SerializeField]
        private int rotateCount;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId = 0;
        private bool _isOnCooldown;
        /// <summary>
        /// Handle of the HandleSkill coroutine, used by StopExecute.
        /// </summary>
        private Coroutine _skillCoroutine;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // A null attribute marks a first setup, so the initial delay applies again after
            // ResetVariable.
            bool isFirstSetup = _skillAttribute == null;

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            if (isFirstSetup)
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

            // The cooldown is set before the coroutine checks for enemies, so a cast with no enemy
            // in range still waits out a full cooldown.
            _isOnCooldown = true;
            StartCooldown();

            _skillCoroutine = StartCoroutine(HandleSkill());
        }

        #region Skill Logic

        private void StartCooldown(float duration = -1f)
        {
            // For example, a cooldown of 4 with a bonus of 0.25 yields 4 - 1 = 3 seconds.
            float currentDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * 
                PlayerDataManager.Instance.GetCurrentBonusCooldown());
            
            // -1 means "use the computed duration"; the initial delay overrides it.
            if (duration != -1)
            {
                currentDuration = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(currentDuration, () => _isOnCooldown = false).id;
        }

        private IEnumerator HandleSkill()
        {
            // The position is sampled once, so the range check and every bullet use the same
            // point.
            Vector2 currentPlayerTransform = CombatHelper.GetPlayerPositionVector2();
            
            if (!CombatHelper.GetIsHaveEnemyInAttackRange(currentPlayerTransform))
            {
                // Ends the coroutine before any sound or bullet when no enemy is in range.
                yield break;
            }
            
            // The sound plays once, before spawning, and only when the range check passes.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerTornadoMagic, ConstantData.player.transform);
            // The loop has no yield, so all bullets spawn in the frame the coroutine starts.
            for (int i = 0; i < _skillAttribute.MainAttribute.Amount; i++)
            {
                GameObject nextBullet =
                    MasterObjectPooler.Instance.GetObject(skillPrefab.name, currentPlayerTransform);
                nextBullet.transform.SetParent(ConstantData.entityHolder);
                // Multiplies the pooled object's current scale by Size.
                nextBullet.transform.localScale *= _skillAttribute.MainAttribute.Size;

                nextBullet.GetComponent<PlayerBulletController>()
                    .SetupWithAngleAndDistance(moveDistance, rotateCount, this);
            }
        }
        
        /// <summary>
        /// Stops the recorded coroutine and clears the handle, so a second call does nothing.
        /// </summary>
        private void StopExecute()
        {
            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
                _skillCoroutine = null;
            }
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet,
            int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            // Runs before the attribute is cleared, so no pending coroutine step reads a null
            // attribute.
            StopExecute();
            
            _skillAttribute = null;
            
            // Cancels any pending end of cooldown before the flag is reset, so the delayed call
            // cannot change the flag later.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }

        #endregion
    }
}
