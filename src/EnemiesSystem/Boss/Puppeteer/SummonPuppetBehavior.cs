/*
 * Summons puppets one at a time. For each one it waits delaySummon, has the factory create a
 * Puppet at spawnPosition, then waits delayAfterMoveSetComplete. Sprite flipping is off while
 * summoning and is turned back on in StopExecute, which runs when the sequence finishes or the
 * object is disabled. On completion it tells the attack controller to pick the next attack.
 */
using System.Collections;
using DataManagerSystem;
using FactorySystem;
using ItemSystem;
using ItemSystem.CorruptionSystem;
using UnityEngine;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class SummonPuppetBehavior : MonoBehaviour, IAttackBehavior
    {
        [SerializeField] private Transform spawnPosition;
        /// <summary>
        /// Each iteration spawns one puppet, so total time is summonCount times both delays: 2
        /// summons with 0.5 s and 1 s delays take 3 s.
        /// </summary>
        [SerializeField] private int summonCount = 1;
        [SerializeField] private float delaySummon;
        [SerializeField] private float delayAfterMoveSetComplete;

        private IAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        private Coroutine _attackingSequence;
        
        private float _currentDamage;
        private bool _isAttacking;

        public void Setup(IAttackController attackController, PuppeteerAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void SetCurrentDamage(float damage)
        {
            _currentDamage = damage;
        }

        public void Execute()
        {
            _isAttacking = true;

            _animationController.SetEnableFlip(false);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            for (var i = 0; i < summonCount; i++)
            {
                yield return new WaitForSeconds(delaySummon);

                FactoryController.instance.InstantiateEnemy(EnemyEntityEnum.Puppet.ToString(), 1,
                    spawnPosition.position);
            
                yield return new WaitForSeconds(delayAfterMoveSetComplete);
            }
            
            OnFinishAttack();
        }

        private void OnFinishAttack()
        {
            // Teardown runs before SetNextAttack, so flipping is restored and the coroutine
            // reference cleared first.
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
            
            _animationController.SetEnableFlip(true);
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        private void OnDisable()
        {
            // Also runs on disable, ending any unfinished summon sequence.
            StopExecute();
        }
    }
}
