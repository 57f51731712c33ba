/*
 * Runs the Queen's shockwave attack: a full ring of pooled projectiles fired from her head.
 * Execute starts a coroutine that plays the wind-up clip, switches to the release clip as the ring
 * spawns, waits the recovery delay, returns to Idle and then calls the attack controller's
 * SetNextAttack. StopExecute cancels the coroutine early, and the finish path also runs it. The
 * attack controller is set through Setup and must be in place before Execute.
 */
using AudioSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenShockWaveAttack : MonoBehaviour, IAttackBehavior
    {
        [Header("Charge Attack")]
        [SerializeField] private float damage;
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;
        [SerializeField] private int projectileCount;
        [SerializeField] private float startAngle;
        [SerializeField] private GameObject headGameObject;

        private TheQueenAnimationController _animationController;
        private IAttackController _attackController;

        private Coroutine _attackingSequence;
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

        private System.Collections.IEnumerator StartAttackingSequence()
        {
            // Each clip is stretched to match its delay, so the visuals line up with the moment
            // the ring spawns.
            _animationController.PlayAnimation(TheQueenAnimationEnum.ShockwaveStart, delayBeforeAttack);
            yield return new WaitForSeconds(delayBeforeAttack);
            _animationController.PlayAnimation(TheQueenAnimationEnum.ShockwaveEnd, delayAfterMoveSetComplete);
            SpawnAttack();

            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            // The attacking flag is cleared before the next attack is requested, so the controller
            // never sees this attack as still running.
            _isAttacking = false;

            _animationController.PlayAnimation(TheQueenAnimationEnum.Idle);
            OnFinishAttack();
        }

        public void SpawnAttack()
        {
            // Spreads the projectiles evenly around the full circle, for example 8 projectiles
            // gives 45 degrees between them.
            float angleStep = 360f / projectileCount;

            for (int nIndex = 0; nIndex < projectileCount; nIndex++)
            {
                var objectPooler = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name,
                    headGameObject.transform.position);

                // Each projectile's angle is the head's rotation plus startAngle plus its step.
                // With 8 projectiles and a startAngle of 0, the offsets run 0, 45 and so on up to
                // 315 degrees.
                objectPooler.transform.rotation =
                    Quaternion.Euler(headGameObject.transform.rotation.eulerAngles 
                                     + new Vector3(0, 0, startAngle + (angleStep * nIndex)));

                // Damage is the base damage multiplied by one plus the boss damage corruption
                // value divided by 100.
                objectPooler.GetComponent<TheQueenBullet>().Setup(damage *
                                                      (1 + DataManagerSystem.ItemDataManager.Instance
                                                          .GetCorruptionDetail(ItemSystem.CorruptionSystem
                                                              .CorruptionTypeEnum.BossDamage)
                                                          .GetCurrentCorruptionValue() / 100), 5f);
            }

            // One sound is played per ring, not one per projectile.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxAntQueenBossShockwave,transform);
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
            }

            // Re-enables sprite flipping even though Execute does not turn it off, so any stop
            // leaves flipping enabled.
            _animationController.SetEnableFlip(true);
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        private void OnDisable()
        {
            // Skips cleanup on an instance that never had Setup, since StopExecute uses the
            // animation controller.
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
