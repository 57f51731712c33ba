using System.Collections;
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
    /// Attack that raises tentacle pillars around the player while the boss controls them. A
    /// pillar hurts on contact and, delayBeforeExplode after it rises, bursts into an explosion.
    /// </summary>
    public class MassOfMadnessTentaclePillar : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Tentacle")]
        [SerializeField] private GameObject tentaclePrefab;
        [SerializeField] private Vector2 tentacleScale;
        [SerializeField] private int tentacleCount;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;
        [SerializeField] private float tentacleDamage;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayBeforeExplode;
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
        /// The boss holds the controlling clip until the pillars start to burst, then draws its
        /// tentacles back.
        /// </summary>
        private IEnumerator StartAttackingSequence()
        {
            yield return new WaitForSeconds(delayBeforeAttack);
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.TentacleSpawn, -1f);

            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.TentacleSpawn));
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.TentacleControlling, -1f);
            SpawnAttack();

            yield return new WaitForSeconds(delayBeforeExplode);
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.TentacleSpawnRevert, -1f);

            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.TentacleSpawnRevert));
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.Idle, -1f);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            OnFinishAttack();
        }

        private void SpawnAttack()
        {
            foreach (var position in CombatHelper.GetRandomPositionAroundPlayer(tentacleCount, minDistance, maxDistance))
            {
                var go = MasterObjectPoolerHelper.GetNewObject(tentaclePrefab.name, position);

                go.transform.localScale = new Vector3(go.transform.localScale.x * tentacleScale.x,
                    go.transform.localScale.y * tentacleScale.y, go.transform.localScale.z);

                // The manager learns its owner before the pillar can hit anything.
                var tentacleManager = go.GetComponent<MassOfMadnessTentacleManager>();
                tentacleManager.SetupExplode(explodeIndicatorPrefab, explodeIndicatorScale, explodePrefab, explodeScale, this);

                // The pillar stays up until its manager ends it with the burst.
                var damageEffectController = go.GetComponent<DamageEffectController>();
                damageEffectController.SetStayDuration(-1);
                damageEffectController.Setup(this, 0, true);

                tentacleManager.StartExplode(delayBeforeExplode);
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessTentacle, transform);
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
        /// Pillars already raised are left to burst on their own.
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
        /// Damage index 0 is the pillar itself and 2 its burst, which the tentacle manager sets.
        /// Both are scaled by the BossDamage corruption percentage.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            var target = targetGameObject.GetComponent<IActor>();
            if (target == null) return;
            if (!target.CanTakeDamage()) return;

            var damage = damageIndex == 2 ? explodeDamage : tentacleDamage;
            target.ReceiveDamage(damage * (1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// Checks the controller because Setup may not have run before a disable; StopExecute needs
        /// the animation controller.
        /// </summary>
        private void OnDisable()
        {
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
