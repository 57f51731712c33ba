/*
 * Sprays pooled bullets from the owner's position in random directions. Each attack spawns
 * roundCount times bulletCount bullets, each turned to its own random angle about z. It then stops
 * itself and calls SetNextAttack on the controller given to Setup. No yield comes before the
 * finish, so the whole spray happens within the Execute call.
 */
using System.Collections;
using BulletSystem;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerRandom : MonoBehaviour, IAttackBehavior
    {
        [SerializeField]
        private GameObject skillPrefab;
        
        [SerializeField]
        private int bulletCount;
        
        [SerializeField]
        private int roundCount;
        
        [SerializeField]
        private int delayBetweenRoundBeatQuarter;
        
        [SerializeField]
        private int delayAfterMoveSetCompleteBeatQuarter;
        
        
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private float _currentDamage;

        private bool _isAttacking = false;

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
            // Example: a roundCount of 2 and a bulletCount of 5 give 10 bullets; zero in either
            // gives none.
            for (int i = 0; i < roundCount; i++)
            {
                for (int j = 0; j < bulletCount; j++)
                {
                    
                    if (_isAttacking == false)
                    {
                        // This exits only the inner loop, but each later round breaks at once, so
                        // no more bullets spawn.
                        break;
                    }
                    
                    // Random.value lies in 0 to 1 inclusive, so the angle spans 0 to 360 degrees.
                    var randomAngle = Random.value * 360;
                    
                    var bulletObjectDash = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
                    
                    var bulletControllerDash = bulletObjectDash.GetComponent<EnemyBulletController>();
                    bulletControllerDash.SetupEnemyBullet(_currentDamage, Vector2.zero, Vector2.zero, 3);
                    // All bullets start at the owner's position; only their facing differs.
                    bulletObjectDash.transform.position = transform.position;
                    bulletObjectDash.transform.rotation =  Quaternion.Euler(new Vector3(0, 0, randomAngle));
                }
            }
            
            OnFinishAttack();
            yield return null;
        }
        
        private void OnFinishAttack()
        {
            // StopExecute runs first, so this behaviour reports not attacking when the controller
            // arms the next attack.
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
