/*
 * Runs a boss attack that summons minion enemies onto the other positions of the current arena.
 * After a sound and a delay the summon animation plays, and the minions spawn partway through it.
 * The rest of the animation and a closing delay are waited out before control returns to the
 * attack controller. The spawn details are read in order, each adding its minionCount of its enemy
 * type, and spawning stops once the positions run out.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerPuppetSpawnAttack : MonoBehaviour, IAttackBehavior
    {
        #region ScaleTime
        /// <summary>
        /// Fraction of the summon animation to wait before spawning; the remainder is waited
        /// afterwards.
        /// </summary>
        private float _scaleAnimation = .74f;
        #endregion
        #region Dash
        [Header("Dash"), SerializeField] 
        private float delayBeforeSpawn;
        [SerializeField] private float delayAfterSpawn;
        /// <summary>
        /// Read in order; earlier entries get first claim on the arena positions.
        /// </summary>
        [SerializeField] private PuppeteerPuppetSpawnDetail[] puppeteerPuppetSpawnDetailList;
        #endregion
        #region Component
        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        private PuppeteerArenaController _arenaController;
        #endregion
        private Coroutine _attackingSequence;
        private bool _isAttacking;
        #region  Unity
        public void Setup(PuppeteerAttackController attackController, PuppeteerAnimationController animationController, PuppeteerArenaController arenaController)
        {
            _attackController = attackController;
            _animationController = animationController;
            _arenaController = arenaController;
        }
        
        public void Execute() {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence() {
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossParades, transform);
            yield return new WaitForSeconds(delayBeforeSpawn);
            _animationController.PlayAnimation(PuppeteerAnimationEnum.SummonPuppet);
            // Example: a 1 s summon animation waits 0.74 s here and 0.26 s after spawning.
            yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.SummonPuppet) * _scaleAnimation);
            Vector3[] otherPosition = _arenaController.GetOtherPositionInCurrentArena();
            int index = 0;
            // Example: details of 2 and 3 minions with four positions spawn 2 and then 2. The
            // inner break only leaves the current detail, but each later detail then breaks at
            // once as well.
            foreach (PuppeteerPuppetSpawnDetail puppeteerPuppetSpawnDetail in puppeteerPuppetSpawnDetailList) {
                for (int i = 0; i < puppeteerPuppetSpawnDetail.minionCount; i++) {
                    if(index >= otherPosition.Length) {
                        break;
                    }
                    // The enemy type is passed to the factory by the enum value's name.
                    FactorySystem.FactoryController.instance.InstantiateRefEnemy(puppeteerPuppetSpawnDetail.minionEnum.ToString(), otherPosition[index]);
                    index++;
                }
            }
            yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.SummonPuppet) * (1 - _scaleAnimation));
            _animationController.PlayAnimation(PuppeteerAnimationEnum.Idle);
            yield return new WaitForSeconds(delayAfterSpawn);
            OnFinishAttack();
        }

        private void OnFinishAttack() {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Stops only the sequence; minions that have already spawned stay in play.
        /// </summary>
        public void StopExecute() {
            if (_attackingSequence != null) {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            _isAttacking = false;
        }
        #endregion

        public bool GetIsAttacking() {
            return _isAttacking;
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet) {}

        /// <summary>
        /// Stops the attack on disable only after Setup has supplied the attack controller.
        /// </summary>
        private void OnDisable() {
            if (_attackController != null) {
                StopExecute();
            }
        }
    }
}
