/*
 * Places a set of pooled damage zones relative to either the owner or the player, one per pattern
 * entry, each with its own offset and size. Each zone is set up with this object as its owner, so
 * hits come back to OnHitTarget and deal the stored damage. After one physics step the attack
 * stops itself, which releases every zone still active, and then asks the controller for the next
 * attack.
 */
using System.Collections;
using System.Collections.Generic;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerLineAttack : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;

        /// <summary>
        /// Player anchors the zones on the player's current position; any other value anchors them
        /// on the owner.
        /// </summary>
        [SerializeField]
        private CombatSystem.EntityType targetFromPosition;
        
        [SerializeField]
        private List<LineAttackPatternDetail> lineAttackPatternDetailList;
        
        [SerializeField]
        private int delayAfterMoveSetCompleteBeatQuarter;
        
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private float _currentDamage;
        /// <summary>
        /// Zones placed by the current attack; ResetAreaList releases them and replaces the list.
        /// </summary>
        private List<GameObject> _currentAreaList = new List<GameObject>();
        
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
            
            
            // The anchor is read once, so all zones share it even if the player moves.
            var startPosition = (Vector2)transform.position;
            if (targetFromPosition == CombatSystem.EntityType.Player)
            {
                startPosition = CombatSystem.CombatHelper.GetPlayerPositionVector2();
            }
            
            for (int i = 0; i < lineAttackPatternDetailList.Count; i++)
            {
                if (_isAttacking == false)
                {
                    break;
                }
                
                var teleportObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);

                var damageEffect = teleportObject.GetComponent<DamageEffectController>();
                // Registers this behaviour as the zone's owner for hit callbacks.
                damageEffect.Setup(this, 0, true);
                
                // Example: an anchor of (2, 1) and an offset of (0, 3) put the zone at (2, 4, 0),
                // since the Vector3 casts add a z of zero.
                teleportObject.transform.position = (Vector3)lineAttackPatternDetailList[i].targetAddPosition + (Vector3)startPosition;
                // Replaces the zone's local scale with the entry's size.
                teleportObject.transform.localScale = lineAttackPatternDetailList[i].targetSize;

                _currentAreaList.Add(teleportObject);
            }
            
            
            // Wait for a physics step so the placed zones can register hits before
            // OnFinishAttack calls StopExecute, which releases every zone.
            yield return new WaitForFixedUpdate();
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
            
            // Releasing the zones here means a stopped attack does not leave them in the scene.
            ResetAreaList();
            _isAttacking = false;
        }

        private void ResetAreaList()
        {
            foreach (var area in _currentAreaList)
            {
                // Zones already back in the pool are inactive and are skipped.
                if (area.activeSelf)
                {
                    area.GetComponent<PoolableMonoBehaviour>().Release();
                }
            }
            _currentAreaList = new List<GameObject>();
        }
        
        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        /// <summary>
        /// Damages any target that has an IActor; all other targets are ignored.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            targetGameObject.GetComponent<CombatSystem.IActor>()?.ReceiveDamage(_currentDamage);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        private void OnDisable()
        {
            StopExecute();
        }
    }
}
