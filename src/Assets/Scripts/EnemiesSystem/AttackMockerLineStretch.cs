/*
 * Places one pooled damage object at the owner, facing the player, and registers itself as that
 * object's owner so hits deal the stored damage through OnHitTarget. The attack completes in one
 * step: it places the object, stops itself and calls SetNextAttack on the controller given to
 * Setup. The placed object is not tracked, so stopping the attack does not release it.
 */
using System.Collections;
using CombatSystem;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerLineStretch : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;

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

            var lineStretchTargetObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);

            var damageEffect = lineStretchTargetObject.GetComponent<DamageEffectController>();
            // Hit callbacks for this object come back to this behaviour.
            damageEffect.Setup(this, 0, true);
            
            var playerPositionVector2 = CombatHelper.GetPlayerPositionVector2();
            var direction = playerPositionVector2 - (Vector2)(transform.position);

            lineStretchTargetObject.transform.position = transform.position;
            // Turns the object's up axis toward the player, using the owner's position at this
            // moment.
            lineStretchTargetObject.transform.up = direction;
            
            // This runs before the first yield, so the controller advances inside the
            // StartCoroutine call in Execute.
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

        /// <summary>
        /// Targets without an IActor are ignored, and there is no CanTakeDamage check here.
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
            // Ends a running attack on disable; the placed object is left as it is.
            StopExecute();
        }
    }
}
