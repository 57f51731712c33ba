/*
 * Fires a fan of pooled bullets that all aim at one captured player position. On first enable it
 * builds a hidden pivot with one spawn point per bullet, spread evenly on a circle of radius
 * startDistance. The attack turns the pivot toward the player and spawns a bullet on each point
 * with movement locked. It aims each bullet from its own point at the player, then unlocks every
 * bullet that is still active. Spawned bullets are tracked in a list that StopExecute also unlocks
 * and empties, so a cut-short attack does not leave bullets locked.
 */
using System.Collections;
using System.Collections.Generic;
using BulletSystem;
using CombatSystem;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerDelayShot : MonoBehaviour, IAttackBehavior
    {
        [SerializeField]
        private GameObject skillPrefab;
        
        /// <summary>
        /// Must be above zero, because OnEnable divides 360 by it.
        /// </summary>
        [SerializeField]
        private int bulletCount;
        
        [SerializeField]
        private int delayBeforeShootBeatQuarter;
        
        [SerializeField]
        private int delayAfterMoveSetCompleteBeatQuarter;
        
        [SerializeField]
        private float startDistance;
        
        
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private List<GameObject> _shootingPositionList = new List<GameObject>();
        /// <summary>
        /// Bullets spawned by the current attack that have not yet been unlocked.
        /// </summary>
        private List<EnemyBulletController> _currentBulletList = new List<EnemyBulletController>();
        private GameObject _centerGameObject;

        private bool _isSetup;
        private float _currentDamage;
        
        private bool _isAttacking = false;
        
        private void OnEnable()
        {
            if (_isSetup == false)
            {
                _centerGameObject = new GameObject();
                _centerGameObject.name = "DelayShotRef";
                
                _centerGameObject.transform.SetParent(transform);
                _centerGameObject.transform.localPosition = Vector3.zero;

                // This is integer division. 5 bullets give 72-degree steps (0, 72, 144, 216, 288);
                // 7 give 51-degree steps and a 54-degree last gap.
                var delayPerBullet = 360 / bulletCount;
                for (int i = 0; i < bulletCount; i++)
                {
                    var newGameObject = new GameObject();
                    newGameObject.transform.SetParent(_centerGameObject.transform);
                    newGameObject.transform.localPosition = Vector3.zero;
                    newGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, delayPerBullet * i));
                    // With the owner unrotated, this moves each point startDistance along its own
                    // turned up axis, placing it on the circle.
                    newGameObject.transform.Translate(transform.up * startDistance);
                    
                    _shootingPositionList.Add(newGameObject);
                }
                
                _isSetup = true;
            }
        }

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
            
            if (_isSetup == false)
            {
                yield break;
            }
            
            // Captured once, so every bullet aims at the same point even if the player moves.
            var playerPosition = CombatHelper.GetPlayerPositionVector2();
            
            var direction = playerPosition - (Vector2)(_centerGameObject.transform.position);
            
            // Turning the pivot swings the whole ring, so its 0-degree point faces the player.
            _centerGameObject.transform.up = direction;
            
            foreach (var shootPosition in _shootingPositionList)
            {
                        
                if (_isAttacking == false)
                {
                    break;
                }
                            
                var bulletObjectDash = MasterObjectPooler.Instance.GetObject(skillPrefab.name);

                var bulletControllerDash = bulletObjectDash.GetComponent<EnemyBulletController>();
                bulletControllerDash.SetupEnemyBullet(_currentDamage, Vector2.zero, Vector2.zero, 3);
                // Locked so the bullet holds still until the whole fan is placed.
                bulletControllerDash.SetLockMovement(true);
                
                // Each bullet aims from its own point, so the fan converges on the captured
                // position instead of flying parallel.
                var direction_i = playerPosition - (Vector2)(shootPosition.transform.position);
                bulletObjectDash.transform.position = shootPosition.transform.position;
                bulletObjectDash.transform.up = direction_i;
                
                _currentBulletList.Add(bulletControllerDash);
            }
            
            
            // Bullets already returned to the pool fail the activeSelf check and are skipped.
            foreach (var bullet in _currentBulletList)
            {
                if (bullet.gameObject.activeSelf)
                {
                    bullet.SetLockMovement(false);
                }
            }
            // Emptied here, so the StopExecute in OnFinishAttack finds nothing left to unlock.
            _currentBulletList = new List<EnemyBulletController>();

            
            // No yield comes before this, so the whole fan fires and the controller advances
            // inside the StartCoroutine call.
            OnFinishAttack();
            yield break;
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

            // Unlocks bullets left locked if the sequence is cut short.
            foreach (var bullet in _currentBulletList)
            {
                if (bullet.gameObject.activeSelf)
                {
                    bullet.SetLockMovement(false);
                }
            }
            _currentBulletList = new List<EnemyBulletController>();

            _isAttacking = false;
        }
        
        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        private void OnDisable()
        {
            // Ends a running attack on disable and unlocks its bullets, without asking for the
            // next attack.
            StopExecute();
        }
    }
}
