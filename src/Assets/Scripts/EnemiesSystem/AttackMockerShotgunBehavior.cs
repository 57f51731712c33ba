/*
 * A boss attack that fires roundNumber volleys of pooled enemy bullets aimed at the player, each
 * volley a fan of bulletCount bullets spaced angle degrees apart around the aim direction. Execute
 * starts a coroutine that spawns every round without yielding, so all volleys come out in the same
 * frame, then calls OnFinishAttack, which stops the sequence and asks the attack controller for
 * the next attack. Setup must run before Execute because the controller is used at the end.
 */
using System.Collections;
using CombatSystem;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using UnityEngine;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerShotgunBehavior : MonoBehaviour, IAttackBehavior
    {
        [SerializeField] private GameObject skillPrefab;

        [SerializeField] private int bulletCount;
        [SerializeField] private int delayBetweenShootBeatQuarter;

        [SerializeField] private int roundNumber;

        [SerializeField] private float angle;

        [SerializeField] private int delayAfterMoveSetCompleteBeatQuarter;

        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private float _currentDamage;

        private bool _isAttacking;

        public void Setup(IAttackController attackController)
        {
            _attackController = attackController;
        }

        public void SetCurrentDamage(float damage)
        {
            _currentDamage = damage;
        }

        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            for (var i = 0; i < roundNumber; i++)
            {
                // StopExecute clears this flag, which ends the remaining rounds.
                if (!_isAttacking)
                {
                    break;
                }

                // A temporary child whose up axis is pointed at the player, used only to get the
                // aim rotation; it is destroyed at the end of each round.
                var test = new GameObject();
                test.transform.SetPositionAndRotation(transform.position, transform.rotation);
                test.transform.SetParent(transform);

                var playerPosition = CombatHelper.GetPlayerPositionVector2() - (Vector2)test.transform.position;
                test.transform.up = playerPosition;

                var targetRotation = test.transform.rotation;

                // A count of one or less, including zero or negative values, still fires a single
                // straight shot.
                if (bulletCount <= 1)
                {
                    SpawnBullet(targetRotation);
                }
                else if (bulletCount % 2 != 0)
                {
                    // Odd count: a centre bullet plus (n - 1) / 2 on each side. Example: 5 bullets
                    // with angle 15 give offsets 0, +15, +30, -15, -30.
                    SpawnBullet(targetRotation);
                    var angleDirection = new Vector3(0, 0, angle);

                    var loopNumber = (bulletCount - 1) / 2;
                    for (var j = 0; j < loopNumber; j++)
                    {
                        SpawnBullet(targetRotation * Quaternion.Euler(angleDirection * (j + 1)));
                    }

                    for (var j = 0; j < loopNumber; j++)
                    {
                        SpawnBullet(targetRotation * Quaternion.Euler(-angleDirection * (j + 1)));
                    }
                }
                else
                {
                    // Even count: no centre bullet, and offsets start at half the angle. Example:
                    // 4 bullets with angle 20 give +10, +30, -10, -30.
                    var angleDirection = new Vector3(0, 0, angle);

                    var loopNumber = bulletCount / 2;
                    var positiveRotation = targetRotation * Quaternion.Euler(angleDirection / 2);
                    var negativeRotation = targetRotation * Quaternion.Euler(-angleDirection / 2);

                    for (var j = 0; j < loopNumber; j++)
                    {
                        SpawnBullet(positiveRotation * Quaternion.Euler(angleDirection * j));
                    }

                    for (var j = 0; j < loopNumber; j++)
                    {
                        SpawnBullet(negativeRotation * Quaternion.Euler(-angleDirection * j));
                    }
                }

                Destroy(test);
            }

            // OnFinishAttack stops this same coroutine and clears the attacking flag before
            // handing off to the controller.
            OnFinishAttack();
            yield return null;
        }

        private void SpawnBullet(Quaternion rotation)
        {
            GameObject skill = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
            // Damage comes from SetCurrentDamage, so it must be set before Execute.
            skill.GetComponent<BulletSystem.EnemyBulletController>().SetupEnemyBullet(_currentDamage, default,
                default, 3);
            // Every bullet starts at the attacker's position; only its rotation differs.
            skill.transform.position = transform.position;
            skill.transform.rotation = rotation;
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Does nothing to the coroutine when none is running, and always clears the attacking
        /// flag.
        /// </summary>
        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            _isAttacking = false;
        }
        
        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        /// <summary>
        /// Disabling the object ends any running sequence.
        /// </summary>
        private void OnDisable()
        {
            StopExecute();
        }
    }
}
