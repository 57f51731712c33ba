/*
 * Runs a boss attack that scatters pooled area damage effects around the attacker and, on chosen
 * rounds, aims one straight at the player. Each round uses this object's position as the centre
 * and places random spots spaced apart where possible, putting a pooled skill effect on each one.
 * Every riggedEveryRoundNumber-th round first drops one effect on the player's current position.
 * That round then places one random spot fewer, so its total stays bulletCount. All rounds run in
 * one frame. After one yield, the behaviour stops itself and asks its IAttackController for the
 * next attack.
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
    public class AttackMockerAreaAroundSelfRigged : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private int bulletCount;
        [SerializeField] private int roundCount;
        [SerializeField] private int delayBetweenRoundBeatQuarter;
        /// <summary>
        /// Rigged rounds are the ones whose 1-based number divides evenly by this. It must be
        /// non-zero, since the modulo divides by it.
        /// </summary>
        [SerializeField] private int riggedEveryRoundNumber;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;
        [SerializeField] private float minDistanceBetweenOther;
        [SerializeField] private int delayAfterMoveSetCompleteBeatQuarter;
        /// <summary>
        /// Reference objects for the round, including the player-targeted one on rigged rounds.
        /// Spacing checks use them, and ResetRefList destroys them.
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
        /// True when the candidate is closer than minDistanceBetweenOther to any reference in the
        /// list. On rigged rounds that includes the player's spot.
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
        /// Puts the reference at a random angle and a distance between minDistance and maxDistance
        /// from the centre. It retries while too close to earlier spots, up to triesLeft more
        /// times, and keeps the last try if none fits.
        /// </summary>
        private void HandleRandomNewRef(GameObject newRefGameObject, Vector2 lastPlayerPosition, int triesLeft = 100)
        {
            var randomedAngle = Random.value * 360;
            newRefGameObject.transform.position = lastPlayerPosition;
            newRefGameObject.transform.position = lastPlayerPosition;
            
            newRefGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomedAngle));
            var distance = Random.Range(minDistance, maxDistance);
            // Because the reference was just rotated, Translate applies this offset in that
            // rotated frame, so the point lands at the random angle. The rotation is cleared
            // after.
            newRefGameObject.transform.Translate(transform.up * distance);
            newRefGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            
            if (IsNewAreaTooClose(newRefGameObject) && triesLeft > 0)
            {
                HandleRandomNewRef(newRefGameObject, lastPlayerPosition, triesLeft - 1);
            }
        }

        IEnumerator StartAttackingSequence()
        {
            for (int i = 0; i < roundCount; i++)
            {
                var lastPlayerPosition = (Vector2)transform.position;
                var currentBulletCount = bulletCount;
                
                // With riggedEveryRoundNumber 3 and roundCount 6, rounds i = 2 and i = 5, the
                // third and sixth, are rigged.
                if ((i + 1) % riggedEveryRoundNumber == 0)
                {
                    var playerReference = new GameObject();
                    playerReference.transform.position = CombatHelper.GetPlayerPositionVector2();
                    // Added before the random spots are placed, so they keep
                    // minDistanceBetweenOther away from the player's spot too.
                    _currentAreaList.Add(playerReference);
                    
                    var skillGameObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
                    var dmgController = skillGameObject.GetComponent<SkillSystem.DamageEffectController>();
                    dmgController.Setup(this, 0, true);
                    skillGameObject.transform.position = playerReference.transform.position;
                    
                    // With bulletCount 1, a rigged round places only the player-targeted effect,
                    // because the loop below runs zero times.
                    currentBulletCount -= 1;
                }
                
                for (int j = 0; j < currentBulletCount; j++)
                {
                    if (!_isAttacking)
                    {
                        break;
                    }

                    var reference = new GameObject();
                    HandleRandomNewRef(reference, lastPlayerPosition);

                    // Each effect is taken from the pool by prefab name and handed this component,
                    // whose OnHitTarget deals the damage.
                    var trackerSkillGameObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
                    var skillController = trackerSkillGameObject.GetComponent<SkillSystem.DamageEffectController>();
                    skillController.Setup(this, 0, true);
                    trackerSkillGameObject.transform.position = reference.transform.position;
                    trackerSkillGameObject.transform.rotation = reference.transform.rotation;

                    _currentAreaList.Add(reference); 
                }

                // Destroying the references each round limits the spacing rule to a single round.
                ResetRefList();
            }
            
            // All rounds have already been placed in the frame Execute ran. Finishing waits one
            // frame after that.
            yield return null;
            
            OnFinishAttack();
        }
        
        /// <summary>
        /// Clears state through StopExecute before SetNextAttack, so GetIsAttacking is false by the
        /// time the controller moves on.
        /// </summary>
        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Stops the coroutine if running, destroys remaining references and clears the flag.
        /// Repeat calls are harmless because the handle is nulled.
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
            // Targets lacking IActor are ignored. Others take the damage last set through
            // SetCurrentDamage.
            targetGameObject.GetComponent<IActor>()?.ReceiveDamage(_currentDamage);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// Disabling ends any running attack and removes its reference objects.
        /// </summary>
        private void OnDisable()
        {
            StopExecute();
        }
    }
}
