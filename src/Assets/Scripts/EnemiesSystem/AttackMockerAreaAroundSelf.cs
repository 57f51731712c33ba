/*
 * Runs a boss attack that drops pooled area damage effects on random spots in a ring around the
 * attacker itself. Execute starts a coroutine that, for each round, takes this object's position
 * as the centre and places bulletCount temporary empty GameObjects around it, spaced apart where
 * possible. It then moves a pooled skill effect onto each one. The loop has no yield between
 * rounds, so every round is placed in the frame Execute is called. After the rounds, the behaviour
 * stops itself and asks its IAttackController for the next attack.
 */
using System.Collections;
using System.Collections.Generic;
using CombatSystem;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerAreaAroundSelf : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private int bulletCount;
        [SerializeField] private int roundCount;
        [SerializeField] private int delayBetweenRoundBeatQuarter;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;
        [SerializeField] private float minDistanceBetweenOther;
        [SerializeField] private int delayAfterMoveSetCompleteBeatQuarter;
        /// <summary>
        /// Holds the current round's reference objects, used for spacing checks and destroyed by
        /// ResetRefList.
        /// </summary>
        private List<GameObject> _currentAreaList = new List<GameObject>();
        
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
        
        /// <summary>
        /// Reports whether the candidate is nearer than minDistanceBetweenOther to any reference
        /// already placed this round. It is false when none are placed.
        /// </summary>
        private bool IsNewAreaTooClose(GameObject currentGameObject)
        {
            if (_currentAreaList.Count == 0)
            {
                return false;
            }
            
            foreach (GameObject area in _currentAreaList)
            {
                if (Vector2.Distance(currentGameObject.transform.position, area.transform.position) < minDistanceBetweenOther)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks a random point between minDistance and maxDistance from the given centre. The name
        /// lastPlayerPosition is kept, but the caller passes the attacker's own position.
        /// </summary>
        private void HandleRandomNewRef(GameObject newRefGameObject, Vector2 lastPlayerPosition, int triesLeft = 100)
        {
            var randomedAngle = Random.value * 360;
            newRefGameObject.transform.position = lastPlayerPosition;
            newRefGameObject.transform.position = lastPlayerPosition;
            
            newRefGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomedAngle));
            var distance = Random.Range(minDistance, maxDistance);
            // The reference's local frame has just been rotated by randomedAngle, so this offset
            // of length distance turns by that angle. The zero rotation afterwards leaves only the
            // position.
            newRefGameObject.transform.Translate(transform.up * distance);
            newRefGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            
            if (IsNewAreaTooClose(newRefGameObject) && triesLeft > 0)
            {
                // Retries until the spot is spaced from the other spots in this round. If they
                // cannot fit, the last try stands.
                HandleRandomNewRef(newRefGameObject, lastPlayerPosition, triesLeft - 1);
            }
        }

        IEnumerator StartAttackingSequence()
        {
            for (int i = 0; i < roundCount; i++)
            {
                // The centre is this object's position at the start of the round.
                var lastPlayerPosition = (Vector2)transform.position;
                for (int j = 0; j < bulletCount; j++)
                {
                    if (!_isAttacking)
                    {
                        break;
                    }
                    
                    var reference = new GameObject();
                    HandleRandomNewRef(reference, lastPlayerPosition);

                    _currentAreaList.Add(reference);
                    
                    // The effect is pulled from the pool by prefab name and given this component
                    // in Setup. OnHitTarget below is what deals the damage.
                    var skillGameObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
                    var dmgController = skillGameObject.GetComponent<SkillSystem.DamageEffectController>();
                    dmgController.Setup(this, 0, true);
                    skillGameObject.transform.position = reference.transform.position;
                }

                // The spacing check only spans one round, because the references are destroyed
                // here.
                ResetRefList();
            }

            // Reached in the same frame as Execute. StopExecute runs inside OnFinishAttack before
            // SetNextAttack, so the controller sees the attack as finished.
            OnFinishAttack();

            yield return null;
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Halts any running sequence, destroys leftover references and clears the attacking flag.
        /// It is safe to call repeatedly because the coroutine handle is nulled.
        /// </summary>
        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            
            ResetRefList();
            _isAttacking = false;
        }
        
        private void ResetRefList()
        {
            foreach (var obj in _currentAreaList)
            {
                Destroy(obj);
            }

            _currentAreaList = new List<GameObject>();
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Only objects with an IActor take damage, at the value from SetCurrentDamage.
            targetGameObject.GetComponent<IActor>()?.ReceiveDamage(_currentDamage);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// Disabling ends the attack and cleans up its reference objects.
        /// </summary>
        private void OnDisable()
        {
            StopExecute();
        }
    }
}
