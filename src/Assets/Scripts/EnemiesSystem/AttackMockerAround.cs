/*
 * Fires bullets from two fixed rings of spawn points around its owner, switching ring after each
 * round. On first enable it builds a hidden child pivot and, under it, one point per bullet for
 * each ring, each turned to its angle and pushed out by startDistance. Execute starts a coroutine
 * that takes bullets from the object pool and places them on the current ring's points. When the
 * rounds are done, the coroutine stops itself and calls SetNextAttack on the controller given to
 * Setup, so Setup must run before Execute. As a bullet owner, it applies the stored damage when a
 * hit is reported.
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
    public class AttackMockerAround : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;
        
        /// <summary>
        /// Number of points in the first ring. It must be above zero, because OnEnable divides 360
        /// by it.
        /// </summary>
        [SerializeField]
        private int bulletCount;
        [SerializeField]
        private float startAngle;

        /// <summary>
        /// Same as bulletCount, but for the second ring, which is used on every second round.
        /// </summary>
        [SerializeField]
        private int bulletCount2;
        [SerializeField]
        private float startAngle2;

        [SerializeField]
        private int delayBetweenShootBeatQuarter;
        
        [SerializeField]
        private int roundNumber;
        
        [SerializeField]
        private int delayAfterMoveSetCompleteBeatQuarter;
        
        [SerializeField]
        private float startDistance;

        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        /// <summary>
        /// Spawn points of the first ring, all children of the pivot.
        /// </summary>
        private List<GameObject> _shootingPositionList = new List<GameObject>();
        private List<GameObject> _shootingPositionList2 = new List<GameObject>();
        private GameObject _centerGameObject;

        /// <summary>
        /// Guards the one-time ring build, so later changes to counts, angles or distance have no
        /// effect on an already enabled component.
        /// </summary>
        private bool _isSetup;
        /// <summary>
        /// 0 selects the first ring and 1 the second; the value flips after every round.
        /// </summary>
        private int _currentPatternIndex;
        private float _currentDamage;
        
        private bool _isAttacking = false;
        
        private void OnEnable()
        {
            if (_isSetup == false)
            {
                
                _centerGameObject = new GameObject();
                _centerGameObject.name = "AroundRef";
                
                _centerGameObject.transform.SetParent(transform);
                _centerGameObject.transform.localPosition = Vector3.zero;

                
                // This is integer division. With 7 bullets the step is 51 degrees, so the points
                // sit at startAngle plus 0, 51, up to 306, leaving a 54-degree gap before the ring
                // wraps.
                var delayPerBullet = 360 / bulletCount;
                for (int i = 0; i < bulletCount; i++)
                {
                    var newGameObject = new GameObject();
                    newGameObject.transform.SetParent(_centerGameObject.transform);
                    newGameObject.transform.localPosition = Vector3.zero;
                    // A rotation of 0 on z faces up, and larger angles turn counterclockwise.
                    newGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, startAngle + (delayPerBullet * i)));
                    // Translate works in the point's own space. With the owner unrotated (up =
                    // 0,1,0), this moves the point startDistance along its own turned up axis,
                    // placing it on a circle around the pivot.
                    newGameObject.transform.Translate(transform.up * startDistance);
                    
                    _shootingPositionList.Add(newGameObject);
                }
                
                
                
                
                // Builds the second ring the same way, with its own count and start angle.
                var delayPerBullet2 = 360 / bulletCount2;
                for (int i = 0; i < bulletCount2; i++)
                {
                    var newGameObject = new GameObject();
                    newGameObject.transform.SetParent(_centerGameObject.transform);
                    newGameObject.transform.localPosition = Vector3.zero;
                    newGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, startAngle2 + (delayPerBullet2 * i)));
                    newGameObject.transform.Translate(transform.up * startDistance);
                    
                    _shootingPositionList2.Add(newGameObject);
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
            // Resetting the index makes every attack open on the first ring.
            _currentPatternIndex = 0;
            _isAttacking = true;
            // The sequence has no yield before OnFinishAttack, so every round fires and the
            // controller is told to advance inside this StartCoroutine call.
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            
            if (_isSetup == false)
            {
                yield break;
            }

            // Zeroes the pivot's rotation so the points fire at their configured angles.
            _centerGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            
            for (int i = 0; i < roundNumber; i++)
            {
                if (_isAttacking == false)
                {
                    break;
                }

                // Example with roundNumber 3: the rounds use ring one, then ring two, then ring
                // one.
                var currentList = _shootingPositionList;
                if (_currentPatternIndex == 1)
                {
                    currentList = _shootingPositionList2;
                }
                
                foreach (var shootPosition in currentList)
                {
                                
                    // This break only leaves the current ring; the check at the top of the round
                    // loop ends the remaining rounds.
                    if (_isAttacking == false)
                    {
                        break;
                    }
                                    
                    // The pool is addressed by the prefab's name.
                    var bulletObjectDash = MasterObjectPooler.Instance.GetObject(skillPrefab.name);

                    var bulletControllerDash = bulletObjectDash.GetComponent<EnemyBulletController>();
                    bulletControllerDash.SetupEnemyBullet(_currentDamage, Vector2.zero, Vector2.zero, 3);
                    // Each bullet takes both position and facing from its spawn point, so it faces
                    // along that point's angle.
                    bulletObjectDash.transform.position = shootPosition.transform.position;
                    bulletObjectDash.transform.rotation = shootPosition.transform.rotation;
                }

                // The index wraps from 1 back to 0, so the rings alternate.
                _currentPatternIndex++;
                if (_currentPatternIndex > 1)
                {
                    _currentPatternIndex = 0;
                }
            }
            
            
            OnFinishAttack();
            yield break;
        }
        
        /// <summary>
        /// StopExecute runs first, so GetIsAttacking already reports false when the controller arms
        /// the next attack.
        /// </summary>
        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            
            // The handle is null when nothing has been started, or after an earlier stop.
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
        /// Applies the value last given to SetCurrentDamage. Targets with no IActor, or that refuse
        /// damage, are skipped.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            var actor = targetGameObject.GetComponent<IActor>();
            if (actor == null)
            {
                return;
            }

            if (actor.CanTakeDamage() == false)
            {
                return;
            }
            
            actor.ReceiveDamage(_currentDamage);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }
        
        /// <summary>
        /// Ends any running sequence without asking the controller for the next attack.
        /// </summary>
        private void OnDisable()
        {
            StopExecute();
        }
    }
}
