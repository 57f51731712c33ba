/*
 * Runs the queen's acid-spray move. For each spawn point in turn, it plays the AcidSpray
 * animation, takes a guardian from the pool partway through, returns to Idle and waits before the
 * next point. Setup must run first, because the coroutine and StopExecute use the animation and
 * attack controllers it stores. When every point has been served, the move waits
 * delayAfterMoveSetComplete. OnFinishAttack then stops the move and asks the attack controller for
 * the next move in its pattern.
 */
using System.Collections;
using EnemiesSystem.Boss.TheQueen.Guardian;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenAcidSplashAttack : MonoBehaviour, IAttackBehavior
    {
        [Header("Charge Attack")]
        [SerializeField]
        private float damage;

        [SerializeField]
        private GameObject attackPrefab;

        [SerializeField]
        private float delayBetweenProjectile;

        [SerializeField]
        private float angleRange;

        [SerializeField]
        private float delayAfterMoveSetComplete;

        [SerializeField]
        private int bulletPerGuardian;

        [SerializeField]
        private GameObject guardian;

        [SerializeField]
        private GameObject[] guardianSpawnPosition;

        [SerializeField]
        private float rotateSpeed;

        private TheQueenAnimationController _animationController;
        private IAttackController _attackController;

        private Coroutine _attackingSequence;

        private GuardianController _currentGuardian;
        private bool _isAttacking;

        public void Setup(IAttackController attackController, TheQueenAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.PlayOneShotSfx(Globals.SfxAntQueenBossBlinks, transform);

            foreach (var position in guardianSpawnPosition)
            {
                _animationController.PlayAnimation(TheQueenAnimationEnum.AcidSpray);
                // The guardian appears 70/60 ≈ 1.17 s into the spray animation.
                const float duration = 70f/60f;
                yield return new WaitForSeconds(duration);

                _currentGuardian = MasterObjectPoolerHelper
                    .GetNewObject(guardian.name, position.transform.position)
                    .gameObject.GetComponent<GuardianController>();
                
                _currentGuardian.Setup(
                    delayBetweenProjectile, 
                    angleRange, 
                    rotateSpeed,
                    damage,
                    10);
                
                // GetAnimationLength is already scaled by animator speed, so this is the part of
                // the clip still left after the spawn.
                var leftDuration = _animationController.GetAnimationLength(TheQueenAnimationEnum.AcidSpray) - duration;
                yield return new WaitForSeconds(leftDuration);

                _animationController.PlayAnimation(TheQueenAnimationEnum.Idle);

                // Counted from the spawn, the two waits add up to delayBetweenProjectile * 10.
                // With a delay of 0.3 s, the next spray starts 3 s after this guardian appeared.
                yield return new WaitForSeconds((delayBetweenProjectile * 10) - leftDuration);
            }

            // Cleared before finishing, so the StopExecute run by OnFinishAttack leaves the last
            // guardian in play. Only a sequence cut short releases the guardian it is holding.
            _currentGuardian = null;

            _isAttacking = false;

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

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

                if (_currentGuardian != null)
                {
                    _currentGuardian.Release();
                }
            }

            _animationController.SetEnableFlip(true);
            _isAttacking = false;
        }

        public bool GetIsAttacking() => _isAttacking;

        private void OnDisable()
        {
            // _attackController is set only by Setup, so a component that was never set up skips
            // StopExecute.
            if(_attackController != null) StopExecute();
        }
    }
}
