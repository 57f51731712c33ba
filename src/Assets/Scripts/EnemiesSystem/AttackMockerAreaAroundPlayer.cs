/*
 * Runs a boss attack that drops pooled area damage effects on random spots in a ring around where
 * the player stood. Execute starts a coroutine that, each round, reads the player's position once
 * and places bulletCount temporary empty GameObjects around it. The spots are spread apart where
 * possible, and a pooled skill effect is moved onto each one. It waits one frame between rounds.
 * When the rounds run out, the behaviour stops itself and asks its IAttackController for the next
 * attack. StopExecute and OnDisable can end it early, and hits deal the value last passed to
 * SetCurrentDamage.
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
    public class AttackMockerAreaAroundPlayer : MonoBehaviour, IAttackBehavior, IBulletOwner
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
        /// Holds the empty reference objects placed in the current round. IsNewAreaTooClose
        /// measures against them, and ResetRefList destroys them and swaps in a fresh list.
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
        /// Returns true when the candidate lies closer than minDistanceBetweenOther to any spot
        /// already in _currentAreaList. An empty list always passes.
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
        /// Moves the reference to a random point between minDistance and maxDistance from
        /// lastPlayerPosition, re-rolling both angle and distance on each retry.
        /// </summary>
        private void HandleRandomNewRef(GameObject newRefGameObject, Vector2 lastPlayerPosition, int triesLeft = 100)
        {
            var randomedAngle = Random.value * 360;
            newRefGameObject.transform.position = lastPlayerPosition;
            newRefGameObject.transform.position = lastPlayerPosition;
            
            newRefGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomedAngle));
            var distance = Random.Range(minDistance, maxDistance);
            // Translate works in the reference's own frame, which was just turned by the random
            // angle, so the offset of length distance is rotated by that angle. The rotation is
            // then put back to zero.
            newRefGameObject.transform.Translate(transform.up * distance);
            newRefGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            
            if (IsNewAreaTooClose(newRefGameObject) && triesLeft > 0)
            {
                // Retries until the spot is at least minDistanceBetweenOther from the spots placed
                // so far. If the ring is too small to fit them all, the last try stands.
                HandleRandomNewRef(newRefGameObject, lastPlayerPosition, triesLeft - 1);
            }
        }

        IEnumerator StartAttackingSequence()
        {
            // Each round's bullets spawn within one frame, and the loop yields between rounds.
            for (int i = 0; i < roundCount; i++)
            {
                // Read once per round, so all spots in a round centre on the same point even if
                // the player moves while they are placed.
                var lastPlayerPosition = (Vector2)CombatHelper.GetPlayerPositionVector2();
                for (int j = 0; j < bulletCount; j++)
                {
                    if (!_isAttacking)
                    {
                        break;
                    }

                    var reference = new GameObject();
                    HandleRandomNewRef(reference, lastPlayerPosition);

                    _currentAreaList.Add(reference);
                    
                    // Each effect is taken from the pool by the prefab's name and handed this
                    // component, the IBulletOwner whose OnHitTarget applies the damage.
                    var skillGameObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
                    var dmgController = skillGameObject.GetComponent<SkillSystem.DamageEffectController>();
                    dmgController.Setup(this, 0, true);
                    skillGameObject.transform.position = reference.transform.position;
                }

                // Clearing after every round means spacing is only kept among spots in the same
                // round.
                ResetRefList();

                yield return null;
            }
            
            OnFinishAttack();
            
            yield return null;
        }
        
        /// <summary>
        /// StopExecute runs first, so GetIsAttacking already returns false when the controller
        /// chooses the next attack.
        /// </summary>
        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Stops the coroutine if one is running, destroys any reference objects still held and
        /// marks the attack as over. Calling it when nothing is running only clears the list and
        /// flag.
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
            // Targets without an IActor component take no damage. The amount is whatever
            // SetCurrentDamage last stored, read at hit time.
            targetGameObject.GetComponent<IActor>()?.ReceiveDamage(_currentDamage);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// Disabling the object ends a running sequence and destroys its reference objects.
        /// </summary>
        private void OnDisable()
        {
            StopExecute();
        }
    }
}
