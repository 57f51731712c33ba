/*
 * Runs the lich's summon attack as a coroutine. Execute starts the sequence, which plays the
 * summon animation with flipping locked and spawns summonCount skull enemies on a circle around
 * the lich, spaced delaySummon / summonCount apart. It then returns to idle, waits
 * delayAfterMoveSetComplete and asks the attack controller for the next attack. Each skull gets a
 * fade-in and summonStat through SummonedSkullSetup and is flagged to drop only healing.
 * StopExecute, also run on disable, halts the coroutine, clears the attacking flag and re-enables
 * flipping.
 */
using System;
using System.Collections;
using CombatSystem;
using EntitySystem;
using FactorySystem;
using ItemSystem;
using UnityEngine;
using Utilities;
using Random = UnityEngine.Random;

namespace EnemiesSystem.Boss.Lich
{
    public class LichSummonSkullBehavior : MonoBehaviour, IAttackBehavior
    {
        [SerializeField] private EnemyStatStruct summonStat;
        [SerializeField] private int summonCount = 3;
        [SerializeField] private float summonRadius = 2f;
        [SerializeField] private float delaySummon = 3f;
        /// <summary>
        /// Pause after the last spawn before control goes back to the attack controller.
        /// </summary>
        [SerializeField] private float delayAfterMoveSetComplete;

        private IAttackController _attackController;
        private LichAnimationController _lichAnimationController;
        private Coroutine _attackingSequence;
        /// <summary>
        /// Holds only the most recently spawned skull.
        /// </summary>
        private GameObject _currentSummonSkull;
        private bool _isAttacking;

        public void Setup(IAttackController attackController, LichAnimationController animationController)
        {
            _attackController = attackController;
            _lichAnimationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            _lichAnimationController.SetEnableFlip(false);
            // The animation length delaySummon equals the loop's total wait of summonCount ×
            // (delaySummon / summonCount).
            _lichAnimationController.PlayAnimation(LichAnimationEnum.Summon, delaySummon);
            
            for (int i = 0; i < summonCount; i++)
            {
                _currentSummonSkull = FactoryController.instance.InstantiateRefEnemy(
                    EnemyEntityEnum.SkullEnchance.ToString(), GetPositionAroundLich()
                );
                // The fade lasts twice the spawn interval: delaySummon 3 and summonCount 3 give 1
                // s between spawns and a 2 s fade. Skulls without the component are skipped.
                _currentSummonSkull.GetComponentInChildren<SummonedSkullSetup>()?.Setup(delaySummon / summonCount * 2f,summonStat);
                _currentSummonSkull.GetComponent<EnemyMockingStateController>()?.SetIsOnlyDropHealing(true);
                yield return new WaitForSeconds(delaySummon / summonCount);
            }
            
            _lichAnimationController.PlayAnimation(LichAnimationEnum.Idle, -1);
            _lichAnimationController.SetEnableFlip(true);
            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            OnFinishAttack();
        }

        private Vector2 GetPositionAroundLich()
        {
            Vector3 lichPosition = transform.position;
            // A random unit-circle sample is normalized to pick a direction around the lich.
            Vector2 randomDirection = Random.insideUnitCircle.normalized;
            // The skull lands exactly summonRadius away, on the circle rather than inside it; if
            // the sample is the zero vector, normalized stays zero and the skull spawns on the
            // lich.
            return (Vector2)lichPosition + randomDirection * summonRadius;
        }

        private void OnFinishAttack()
        {
            // Stopping first means GetIsAttacking already reports false when the controller picks
            // the next attack.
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
            _isAttacking = false;
            // OnDisable can call this before Setup has assigned the animation controller.
            if (_lichAnimationController != null)
            {
                _lichAnimationController.SetEnableFlip(true);
            }
            _currentSummonSkull = null;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        private void OnDisable()
        {
            StopExecute();
        }
    }
}
