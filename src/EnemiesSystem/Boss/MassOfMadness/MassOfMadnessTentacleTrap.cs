using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using CombatSystem;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.MassOfMadness
{
    /// <summary>
    /// Attack that plants tentacle traps around the player. A trap waits, after the attack is
    /// over, until the player steps on it, and then bursts into an explosion. Traps still waiting
    /// when the boss is disabled go back to the pool with it.
    /// </summary>
    public class MassOfMadnessTentacleTrap : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Trap")]
        [SerializeField] private GameObject trapPrefab;
        [SerializeField] private Vector2 trapScale;
        [SerializeField] private int trapCount;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;

        [Header("Explode")]
        [SerializeField] private GameObject explodeIndicatorPrefab;
        [SerializeField] private Vector2 explodeIndicatorScale;
        [SerializeField] private GameObject explodePrefab;
        [SerializeField] private Vector2 explodeScale;
        [SerializeField] private float explodeDamage;

        private MassOfMadnessAnimationController _animationController;
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private bool _isAttacking;

        /// <summary>
        /// Traps planted and not yet gone; each tentacle manager takes its trap out when it
        /// returns to the pool.
        /// </summary>
        private List<DamageEffectController> _currentTrapList = new();

        public void Setup(IAttackController attackController, MassOfMadnessAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            // Flipping is off during the attack; StopExecute turns it back on.
            _animationController.SetEnableFlip(false);

            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        /// <summary>
        /// The tentacles are drawn back as soon as the traps are planted, since the traps work on
        /// their own.
        /// </summary>
        private IEnumerator StartAttackingSequence()
        {
            yield return new WaitForSeconds(delayBeforeAttack);
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.TentacleSpawn, -1f);

            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.TentacleSpawn));
            SpawnAttack();
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.TentacleSpawnRevert, -1f);

            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.TentacleSpawnRevert));
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.Idle, -1f);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            OnFinishAttack();
        }

        private void SpawnAttack()
        {
            foreach (var position in CombatHelper.GetRandomPositionAroundPlayer(trapCount, minDistance, maxDistance))
            {
                var go = MasterObjectPoolerHelper.GetNewObject(trapPrefab.name, position);

                go.transform.localScale = new Vector3(go.transform.localScale.x * trapScale.x,
                    go.transform.localScale.y * trapScale.y, go.transform.localScale.z);

                // The manager learns its owner and trap before the trap can be stepped on.
                var tentacleManager = go.GetComponent<MassOfMadnessTentacleManager>();
                tentacleManager.SetupExplode(explodeIndicatorPrefab, explodeIndicatorScale, explodePrefab, explodeScale, this, this);

                // The trap stays until its manager ends it with the burst.
                var damageEffectController = go.GetComponent<DamageEffectController>();
                damageEffectController.SetStayDuration(-1);
                damageEffectController.Setup(this, 1, true);

                _currentTrapList.Add(damageEffectController);
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessTentacle, transform);
        }

        public void RemoveFromList(DamageEffectController damageEffectController)
        {
            _currentTrapList.Remove(damageEffectController);
        }

        /// <summary>
        /// StopExecute runs before the next attack is picked so the attacking flag is already false
        /// when the controller asks for it.
        /// </summary>
        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Planted traps are kept, as they outlast the attack.
        /// </summary>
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
        /// Damage index 1 is a trap touched: only the player sets it off. Index 2 is the burst,
        /// which the tentacle manager sets, scaled by the BossDamage corruption percentage.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            if (damageIndex == 1)
            {
                if (!targetGameObject.CompareTag(Globals.PlayerTag)) return;

                currentBullet.GetComponent<MassOfMadnessTentacleManager>().StartExplode();
                return;
            }

            var target = targetGameObject.GetComponent<IActor>();
            if (target == null) return;
            if (!target.CanTakeDamage()) return;

            target.ReceiveDamage(explodeDamage * (1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// A copy is walked because each release takes the trap out of the list through its
        /// tentacle manager.
        /// </summary>
        private void OnDisable()
        {
            if (_attackController != null)
            {
                StopExecute();
            }

            foreach (var trap in new List<DamageEffectController>(_currentTrapList))
            {
                if (trap.gameObject.activeInHierarchy)
                {
                    trap.Release();
                }
            }

            _currentTrapList.Clear();
        }
    }
}
