/*
 * Fires rounds of pooled bullets from an evenly spaced ring of spawn points around its owner, and
 * spins the ring while an attack is active. On first enable it builds a hidden pivot with one
 * point per bullet at radius startDistance. Execute sets the attacking flag, which Update reads to
 * rotate the pivot. It then runs the coroutine, which resets the pivot, spawns one bullet per
 * point for each round, and ends by stopping itself and calling SetNextAttack on the controller
 * given to Setup.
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
    public class AttackMockerFlowerBehavior : MonoBehaviour, IAttackBehavior
    {
        [SerializeField]
        private GameObject skillPrefab;
        
        /// <summary>
        /// Must be above zero, because OnEnable divides 360 by it.
        /// </summary>
        [SerializeField]
        private int bulletCount;
        
        [SerializeField]
        private int delayBetweenShootBeatQuarter;
        
        [SerializeField]
        private int roundNumber;
        
        [SerializeField]
        private int delayAfterMoveSetCompleteBeatQuarter;
        
        /// <summary>
        /// Scaled by 100 in Update: a value of 0.5 spins the ring at 50 degrees per second.
        /// </summary>
        [SerializeField]
        private float rotateSpeed;
        
        [SerializeField]
        private float startDistance;
        
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private List<GameObject> _shootingPositionList = new List<GameObject>();
        private GameObject _centerGameObject;

        private bool _isSetup;
        private float _currentDamage;
        
        private bool _isAttacking = false;
        
        private void OnEnable()
        {
            if (_isSetup == false)
            {
                _centerGameObject = new GameObject();
                _centerGameObject.name = "FlowerRef";
                
                _centerGameObject.transform.SetParent(transform);
                _centerGameObject.transform.localPosition = Vector3.zero;

                // This is integer division. 8 bullets give 45-degree steps; 7 give 51-degree
                // steps, leaving a 54-degree last gap.
                var delayPerBullet = 360 / bulletCount;
                for (int i = 0; i < bulletCount; i++)
                {
                    var newGameObject = new GameObject();
                    newGameObject.transform.SetParent(_centerGameObject.transform);
                    newGameObject.transform.localPosition = Vector3.zero;
                    newGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, delayPerBullet * i));
                    // With the owner unrotated, this moves each point startDistance along its own
                    // turned up axis, onto the circle.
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

        
        /// <summary>
        /// The spin stays independent of frame rate through Time.deltaTime, and runs only while the
        /// flag is set and the ring exists.
        /// </summary>
        private void Update()
        {
            if (_isAttacking == false)
            {
                return;
            }

            if (_isSetup == false)
            {
                return;
            }
            
            _centerGameObject.transform.Rotate(0,0,100 * rotateSpeed * Time.deltaTime);
        }

        private IEnumerator StartAttackingSequence()
        {
            if (_isSetup == false)
            {
                yield break;
            }

            // Resets the spin so each attack starts with the points at their base angles.
            _centerGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            
            // No yield separates the rounds, so every round is spawned during the same call.
            for (int i = 0; i < roundNumber; i++)
            {
                
                if (_isAttacking == false)
                {
                    break;
                }

                foreach (var shootPosition in _shootingPositionList)
                {
                                
                    // This leaves only the current ring; the round loop's own check stops the
                    // remaining rounds.
                    if (_isAttacking == false)
                    {
                        break;
                    }
                                    
                    var bulletObjectDash = MasterObjectPooler.Instance.GetObject(skillPrefab.name);

                    var bulletControllerDash = bulletObjectDash.GetComponent<EnemyBulletController>();
                    bulletControllerDash.SetupEnemyBullet(_currentDamage, Vector2.zero, Vector2.zero, 3);
                    bulletObjectDash.transform.position = shootPosition.transform.position;
                    // Each bullet copies its point's position and facing, so it faces along that
                    // point's spoke.
                    bulletObjectDash.transform.rotation = shootPosition.transform.rotation;
                }
            }
            

            // Ends by calling OnFinishAttack, so the controller is asked for the next attack.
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

            _isAttacking = false;
        }
        
        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        private void OnDisable()
        {
            // Ends a running attack on disable, which also stops the spin, without asking for the
            // next attack.
            StopExecute();
        }
    }
}
