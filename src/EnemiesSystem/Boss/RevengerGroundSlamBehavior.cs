/*
 * Runs a timed ground-slam attack for a boss. The coroutine spawns a scaled indicator at an offset
 * from the spawn point and plays the slam animation. At a fraction of the windup it releases the
 * indicator and spawns a pooled damage effect owned by this component. It then returns to idle and
 * asks the attack controller for the next attack. The spawned effect calls back into OnHitTarget,
 * which applies corruption-scaled damage to any actor that can take it.
 */
using System.Collections;
using UnityEngine;
using EnemiesSystem.Boss.Revenger;
using Utilities;
using SkillSystem;
using DataManagerSystem;
using AudioSystem;
using CombatSystem;
using ItemSystem.CorruptionSystem;

namespace EnemiesSystem.Boss
{
    public class RevengerGroundSlamBehavior : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Charge Attack")]
        [SerializeField] private float damage;
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private Transform spawnPosition;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;

        [Space, Header("Indicator")]
        [SerializeField] GameObject indicator;
        [SerializeField] Vector2 indicatorScale;
        [SerializeField] Vector2 indicatorOffset;
        [SerializeField] float scaleDuration;

        private RevengerAnimationController _animationController;
        private IAttackController _attackController;
        private Coroutine _attackingSequence;

        private bool _isAttacking;

        private CombatIndicatorController _currentIndicator;

        public void Setup(IAttackController attackController, RevengerAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _animationController.SetEnableFlip(false);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            // The whole windup length; scaleDuration splits it into an indicator phase and a
            // post-slam phase.
            var attackTime = delayBeforeAttack;

            // Create the indicator ghost sprite
            var indicatorGhostSprite = MasterObjectPoolerHelper.GetNewObject(indicator.name, (Vector2)spawnPosition.position + indicatorOffset);
            // Multiplies the prefab's current scale per axis, with x and y scaled and z kept.
            indicatorGhostSprite.transform.localScale = new Vector3(
            indicatorGhostSprite.transform.localScale.x * indicatorScale.x,
            indicatorGhostSprite.transform.localScale.y * indicatorScale.y,
            indicatorGhostSprite.transform.localScale.z);

            _currentIndicator = indicatorGhostSprite.GetComponent<CombatIndicatorController>();
            _currentIndicator.SetupIndicator(attackTime * scaleDuration, false);

            _animationController.PlayAnimation(RevengerAnimationEnum.GroundSlam, attackTime);

            // scaleDuration acts as a fraction of attackTime. For example, delayBeforeAttack 2 and
            // scaleDuration 0.75 give a 1.5 s indicator and slam, then 0.5 s more before idle.
            // Values above 1 make the second wait non-positive.
            float animationDuration = attackTime * scaleDuration;
            yield return new WaitForSeconds(animationDuration);

            // Attack
            SpawnAttack();

            yield return new WaitForSeconds(attackTime - animationDuration);

            // change to idle
            _animationController.PlayAnimation(RevengerAnimationEnum.Idle);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

        /// <summary>
        /// Requires _currentIndicator to be set, so it is meant to run only inside the sequence
        /// after the indicator spawns.
        /// </summary>
        public void SpawnAttack()
        {
            _currentIndicator.Release();
            _currentIndicator = null;

            var bullet = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, spawnPosition.position);
            // Registers this component as the bullet owner, so hits on the effect come back
            // through OnHitTarget.
            bullet.GetComponent<DamageEffectController>().Setup(this, 0, true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxBossSlamsTheFloor, transform);
        }

        #region On Finish & Cancel Attacking

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            _animationController.SetEnableFlip(true);

            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        /// <summary>
        /// on hit target by bullet
        /// </summary>
        /// <param name="targetGameObject"></param>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Non-actors and actors that cannot take damage are ignored. Otherwise damage is
            // raised by the corruption percentage; for example, 20 with 25% gives 25.
            var target = targetGameObject.GetComponent<IActor>();

            if (target == null) return;
            if (!target.CanTakeDamage()) return;

            var damageBeforeCalculateCorruption = damage;
            var corruption = ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue();
            var damageAfterCalculateCorruption = damageBeforeCalculateCorruption * (1 + corruption / 100);

            target.ReceiveDamage(damageAfterCalculateCorruption);
        }

        /// <summary>
        /// Leaving the effect's area has no effect for this attack.
        /// </summary>
        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            // nothing special
        }

        private void OnDisable()
        {
            // The null check skips StopExecute when Setup never ran; the indicator is released
            // either way if the slam had not fired yet.
            if (_attackController != null)
            {
                StopExecute();
            }
            if (_currentIndicator != null)
            {
                _currentIndicator.Release();
                _currentIndicator = null;
            }
        }

        #endregion
    }
}
