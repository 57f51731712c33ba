/*
 * A boss attack that spawns one pooled bullet aimed at the player, then releases it at once and
 * replaces it with bulletCount bullets in a full ring around that spot, each pushed startDistance
 * outward. It all happens in one frame, then OnFinishAttack stops the sequence and requests the
 * next attack from the controller. Setup and SetCurrentDamage must be called before Execute.
 */
using System.Collections;
using System.Collections.Generic;
using CombatSystem;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using UnityEngine;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerSplashShot : MonoBehaviour,IAttackBehavior
    {
        [SerializeField] private GameObject skillPrefab;

        [SerializeField] private int bulletCount;
        [SerializeField] private int delayAfterMoveSetCompleteBeatQuarter;
        [SerializeField] private int delayBeforeChangeBeatQuarter;
        [SerializeField] private float startDistance;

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
            // Temporary object whose up axis is pointed at the player to get the aim rotation.
            var test = new GameObject();
            test.transform.SetPositionAndRotation(transform.position, transform.rotation);
            test.transform.SetParent(transform);

            var playerPosition = CombatHelper.GetPlayerPositionVector2() - (Vector2)test.transform.position;
            test.transform.up = playerPosition;

            var dir = test.transform.rotation;
            var firstBullet = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
            firstBullet.GetComponent<BulletSystem.EnemyBulletController>().SetupEnemyBullet(_currentDamage, default,
                default, 3);
            firstBullet.transform.position = transform.position;
            firstBullet.transform.rotation = dir;
            
            Destroy(test);
            
            // If the first bullet is already inactive after setup, the sequence ends here and no
            // ring is spawned.
            if (!firstBullet.activeSelf)
            {
                yield break;
            }

            // Saves the first bullet's pose, because the bullet is released on the next step.
            var go = new GameObject();
            go.transform.position = firstBullet.transform.position;
            go.transform.rotation = firstBullet.transform.rotation;

            firstBullet.GetComponent<PoolableMonoBehaviour>().Release();

            // Integer division: 7 bullets give 51-degree steps, covering 357 degrees. A count of
            // zero throws DivideByZeroException.
            var angle = 360 / bulletCount;
            var splashedBullet = new List<GameObject>();
            for (var i = 0; i < bulletCount; i++)
            {
                var bullet = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
                bullet.GetComponent<BulletSystem.EnemyBulletController>().SetupEnemyBullet(_currentDamage, default,
                    default, 3);
                bullet.transform.position = go.transform.position;
                // Ring angles are absolute around z starting at 0, not relative to the aim
                // direction.
                bullet.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle * i));
                // Translate works in the bullet's local space by default, so the attacker's up
                // vector becomes an offset along each bullet's own rotated axes.
                bullet.transform.Translate(transform.up * startDistance);
                splashedBullet.Add(bullet);
            }

            Destroy(go);
            OnFinishAttack();
            yield return null;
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

            _isAttacking = false;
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
