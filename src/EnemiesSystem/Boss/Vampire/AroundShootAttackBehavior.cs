/*
 * Fires a ring of pooled bullets from a boss, one per delay, starting from the player's direction
 * at the moment the attack begins. Each bullet's angle steps evenly around the circle. The
 * sequence pauses after the last shot, then asks the attack controller for the next attack. Damage
 * comes from SetCurrentDamage and is read as each bullet is set up.
 */
using System.Collections;
using UnityEngine;
using QFSW.MOP2;
using EnemiesSystem.Boss.Vampire;
using CombatSystem;

namespace EnemiesSystem.Boss.Vampire
{
    public class AroundShootAttackBehavior : MonoBehaviour, IAttackBehavior
    {
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private Transform spawnPosition;

        [SerializeField] private int projectileCount;
        [SerializeField] private float delayBetweenAttack;
        [SerializeField] private float delayAfterMoveSetComplete;
        
        private VampireAnimationController _animationController;
        private IAttackController _attackController;
        private Coroutine _attackingSequence;

        private float _currentDamage;

        private bool _isAttacking;

        public void Setup(IAttackController attackController, VampireAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        /// <summary>
        /// Must be set before Execute; otherwise bullets carry the field's default of 0.
        /// </summary>
        public void SetCurrentDamage(float damage)
        {
            _currentDamage = damage;
        }

        public void Execute()
        {
            _isAttacking = true;
            _animationController.SetEnableFlip(false);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            // Sampled once, so the ring does not follow the player while it is being fired.
            var vectorToPlayer = CombatHelper.GetPlayerPositionVector2() - (Vector2)transform.position;
            // Integer division, so projectileCount must be positive. With 7 bullets the step is
            // 51°, and the ring spans 357° instead of 360°.
            var anglePerBullet = 360 / projectileCount;

            for (var i = 0; i < projectileCount; i++)
            {
                // Calculate the angle to rotate the bullet
                float angle = Mathf.Atan2(vectorToPlayer.y, vectorToPlayer.x) * Mathf.Rad2Deg -
                              (anglePerBullet * i - 90);
                var rotation = Quaternion.AngleAxis(angle, transform.forward);

                // shoot
                yield return new WaitForSeconds(delayBetweenAttack);
                var bullet = MasterObjectPooler.Instance.GetObject(attackPrefab.name, spawnPosition.position);
                bullet.transform.rotation = rotation;
                bullet.GetComponent<VampireBullet>().Setup(_currentDamage, 5f);
            }

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            // wait for move set duration
            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

        #region On Finish & Cancel Attacking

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
            _animationController.SetEnableFlip(true);
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        private void OnDisable()
        {
            StopExecute();
        }

        #endregion
    }


}
