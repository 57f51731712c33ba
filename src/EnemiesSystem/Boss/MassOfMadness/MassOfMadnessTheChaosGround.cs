/*
 * Runs the boss's ground-chaos attack as one coroutine started by Execute, after Setup has stored
 * the controllers it uses. Each round takes fresh random positions around the player, shows pooled
 * indicators there for indicatorDuration, releases them, then spawns pooled damage objects at the
 * same spots that report hits back through OnHitTarget. _currentIndicatorList holds the warnings
 * currently showing, so a normal round end and StopExecute release the same set. At the end,
 * OnFinishAttack stops the sequence and asks the attack controller for the next attack.
 */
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
    /// Attack in which the boss strikes the ground and vanishes into its mist. While the mist is
    /// on, chaos bursts out of the ground around the player for roundCount rounds, each after a
    /// warning; then the boss appears again.
    /// </summary>
    public class MassOfMadnessTheChaosGround : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Chaos Ground")]
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private Vector2 attackScale;
        [SerializeField] private float attackDamage;
        /// <summary>
        /// Passed as the position count each round, so it sets how many warnings and bursts appear
        /// per round.
        /// </summary>
        [SerializeField] private int areaCount;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;
        /// <summary>
        /// At zero or below the loop is skipped and the boss goes straight from the mist to the
        /// appear animation.
        /// </summary>
        [SerializeField] private int roundCount;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayBetweenRound;
        [SerializeField] private float delayAfterMoveSetComplete;

        [Space]
        [Header("Indicator")]
        [SerializeField] private GameObject indicator;
        [SerializeField] private Vector2 indicatorScale;
        /// <summary>
        /// Used both as each indicator's own duration and as the coroutine's wait, so the bursts
        /// spawn just as the warnings end.
        /// </summary>
        [SerializeField] private float indicatorDuration;

        private MassOfMadnessAnimationController _animationController;
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private bool _isAttacking;

        /// <summary>
        /// Holds only the current round's indicators; it is emptied after every release.
        /// </summary>
        private List<CombatIndicatorController> _currentIndicatorList = new();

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

        private IEnumerator StartAttackingSequence()
        {
            yield return new WaitForSeconds(delayBeforeAttack);
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.GroundChaosHit, -1f);

            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.GroundChaosHit));
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.GroundChaosMistOn, -1f);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessVanishes, transform);

            // The mist lasts roundCount × (indicatorDuration + delayBetweenRound); for example 3
            // rounds of 1.5 s warning and 0.5 s gap keep the boss hidden for 6 s.
            for (int roundIndex = 0; roundIndex < roundCount; roundIndex++)
            {
                // The bursts come up where the warnings were, even if the player has moved since.
                List<Vector2> positionList = CombatHelper.GetRandomPositionAroundPlayer(areaCount, minDistance, maxDistance);
                SpawnIndicator(positionList);

                yield return new WaitForSeconds(indicatorDuration);
                // Clearing before spawning the bursts empties the list, so a later StopExecute
                // does not release these pooled indicators a second time.
                ClearIndicator();
                SpawnAttack(positionList);

                yield return new WaitForSeconds(delayBetweenRound);
            }

            // Runs after the last round's delayBetweenRound, so that gap also separates the final
            // burst from the reappearance.
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.GroundChaosAppear, -1f);

            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.GroundChaosAppear));
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.Idle, -1f);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            OnFinishAttack();
        }

        private void SpawnIndicator(List<Vector2> positionList)
        {
            foreach (var position in positionList)
            {
                var go = MasterObjectPoolerHelper.GetNewObject(indicator.name, position);

                // Only x and y are multiplied; for example a scale of (1,1,1) with indicatorScale
                // (2,3) becomes (2,3,1).
                go.transform.localScale = new Vector3(go.transform.localScale.x * indicatorScale.x,
                    go.transform.localScale.y * indicatorScale.y, go.transform.localScale.z);

                var indicatorController = go.GetComponent<CombatIndicatorController>();
                indicatorController.SetupIndicator(indicatorDuration, false);
                _currentIndicatorList.Add(indicatorController);
            }
        }

        private void ClearIndicator()
        {
            foreach (var indicatorController in _currentIndicatorList)
            {
                indicatorController.Release();
            }

            _currentIndicatorList.Clear();
        }

        private void SpawnAttack(List<Vector2> positionList)
        {
            foreach (var position in positionList)
            {
                var go = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, position);

                go.transform.localScale = new Vector3(go.transform.localScale.x * attackScale.x,
                    go.transform.localScale.y * attackScale.y, go.transform.localScale.z);

                // Damage index 0 is the only index this attack uses, so OnHitTarget needs no
                // branch on it.
                go.GetComponent<DamageEffectController>().Setup(this, 0, true);
            }
        }

        private void OnFinishAttack()
        {
            StopExecute();
            // StopExecute runs first, so _isAttacking is false and flipping is back on before the
            // next attack is chosen.
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Warnings still showing are released; bursts already up finish on their own.
        /// </summary>
        public void StopExecute()
        {
            // The null check lets StopExecute run when no sequence is active, such as from
            // OnDisable or after OnFinishAttack.
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            // Between rounds the list is already empty, so this only releases warnings when the
            // attack is cut off mid-warning.
            ClearIndicator();
            _animationController.SetEnableFlip(true);
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        /// <summary>
        /// Damage is scaled by the BossDamage corruption percentage.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            var target = targetGameObject.GetComponent<IActor>();
            // Objects without IActor, and actors refusing damage, are ignored.
            if (target == null) return;
            if (!target.CanTakeDamage()) return;

            target.ReceiveDamage(attackDamage * (1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        private void OnDisable()
        {
            // A null attack controller means Setup never ran, so _animationController is also
            // unset and StopExecute would fail on it.
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
