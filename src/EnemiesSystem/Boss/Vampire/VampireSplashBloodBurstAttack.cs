/*
 * Runs the vampire's blood burst. A coroutine plays the burst start animation, then places an
 * indicator at the spawn point. Next it loops the burst animation while the move controller moves
 * toward the target for delayBeforeAttack. It then plays the end animation, spawning the damage
 * effect part-way through it and removing the indicator at that moment. Finally it idles, waits,
 * calls StopExecute and asks the attack controller for the next attack. Hits come back through
 * OnHitTarget, scaled by the boss-damage corruption percentage.
 */
using CombatSystem;
using DataManagerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireSplashBloodBurstAttack : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Charge Attack")]
        [SerializeField] private float damage;
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private Transform spawnPosition;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;

        [Space]
        [Header("Indicator")]
        [SerializeField] private GameObject indicator;
        [SerializeField] private Vector2 indicatorScale;
        [SerializeField] private Vector2 indicatorOffset;

        private VampireAnimationController _animationController;
        private IAttackController _attackController;
        private VampireMoveController _moveController;

        private Coroutine _attackingSequence;
        private bool _isAttacking;
        /// <summary>
        /// Fraction of the BurstEnd clip that passes before the attack spawns. For a 1.0 s clip,
        /// the attack appears at 0.41 s and the remaining 0.59 s is waited afterward.
        /// </summary>
        private float _scaleAnimation = 0.41f;
        /// <summary>
        /// Set by SpawnIndicator and nulled by ClearIndicator; a non-null value means an indicator
        /// is still showing.
        /// </summary>
        private CombatIndicatorController _currentIndicator;

        /// <summary>
        /// Must run before Execute, which uses the animation and move controllers.
        /// </summary>
        public void Setup(IAttackController attackController, VampireAnimationController animationController, VampireMoveController moveController)
        {
            _attackController = attackController;
            _animationController = animationController;
            _moveController = moveController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private System.Collections.IEnumerator StartAttackingSequence()
        {
            _animationController.PlayAnimation(VampireAnimationEnum.BurstStart);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(VampireAnimationEnum.BurstStart));
            // The indicator appears only after the start clip has fully played.
            SpawnIndicator();

            _animationController.PlayAnimation(VampireAnimationEnum.BurstLoop);

            // The move lasts exactly as long as the loop-phase wait that follows.
            _moveController.StartMoveBehaviour(new MoveAttribute
            {
                MoveType = MoveType.Toward,
                MoveDuration = delayBeforeAttack
            });
            yield return new WaitForSeconds(delayBeforeAttack);

            _animationController.PlayAnimation(VampireAnimationEnum.BurstEnd);

            float duration = _animationController.GetAnimationLength(VampireAnimationEnum.BurstEnd);
            yield return new WaitForSeconds(duration * _scaleAnimation);

            SpawnAttack();

            // The two waits together cover the whole BurstEnd clip.
            yield return new WaitForSeconds(duration * (1 - _scaleAnimation));

            _animationController.PlayAnimation(VampireAnimationEnum.Idle);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

        /// <summary>
        /// The indicator is offset from the spawn point and parented to the boss, so it follows the
        /// boss during the move. Its lifetime is delayBeforeAttack plus the pre-spawn part of
        /// BurstEnd: delay 2 and a 1 s clip give 2.41 s, which matches the moment SpawnAttack runs.
        /// </summary>
        private void SpawnIndicator()
        {
            GameObject newIndicator = MasterObjectPoolerHelper.GetNewObject(indicator.name, (Vector2)spawnPosition.position + indicatorOffset);
            newIndicator.transform.localScale = new Vector3(newIndicator.transform.localScale.x * indicatorScale.x, newIndicator.transform.localScale.y * indicatorScale.y, newIndicator.transform.localScale.z);
            newIndicator.transform.SetParent(transform);
            float duration = _animationController.GetAnimationLength(VampireAnimationEnum.BurstEnd);

            _currentIndicator = newIndicator.GetComponent<CombatIndicatorController>();
            _currentIndicator.SetupIndicator(delayBeforeAttack + duration * _scaleAnimation);
        }

        /// <summary>
        /// Requires an active indicator, because ClearIndicator releases it without a null check.
        /// Within the coroutine this holds because SpawnIndicator always runs first.
        /// </summary>
        public void SpawnAttack()
        {
            ClearIndicator();
            // Spawned at the spawn point itself, without the indicator offset.
            GameObject newAttack = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, spawnPosition.position);
            newAttack.GetComponent<DamageEffectController>().Setup(this);

            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxBossSlamsTheFloor, transform);
        }

        private void ClearIndicator()
        {
            _currentIndicator.Release();
            _currentIndicator = null;
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// The indicator is cleared only when it still exists, since SpawnAttack may already have
        /// released it.
        /// </summary>
        public void StopExecute()
        {
            if (_attackingSequence is not null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            if (_currentIndicator != null)
            {
                ClearIndicator();
            }
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            IActor target = targetGameObject.GetComponent<IActor>();
            if (target is null) return;
            if (!target.CanTakeDamage()) return;

            // Every hit on a damageable actor deals damage × (1 + boss-damage corruption / 100),
            // so damage 40 with corruption 25 gives 50.
            target.ReceiveDamage(damage * (1f + ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// The second check releases any indicator still present when StopExecute did not run
        /// because Setup never happened.
        /// </summary>
        private void OnDisable()
        {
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
    }
}
