/*
 * Runs the Revenger's axe throw: a fan of pooled projectiles aimed at the player. Execute locks
 * sprite flipping and starts a coroutine that plays the throw animation, spawns the fan partway
 * through it, returns to Idle, waits a recovery delay and then hands control back through the
 * attack controller's SetNextAttack. StopExecute ends the coroutine early and restores flipping,
 * and the finish path also runs it.
 */
using AudioSystem;
using CombatSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Revenger
{
    public class RevengerAxeThrowBehavior : MonoBehaviour, IAttackBehavior
    {
        [Header("Charge Attack")]
        [SerializeField] private float damage;
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private Transform spawnPosition;
        /// <summary>
        /// At least two projectiles form a fan, with the aimed one at middlePoint and the others
        /// spread to either side.
        /// </summary>
        [Min(2)]
        [SerializeField] private int projectileCount;
        [SerializeField] private float anglePerProjectile = 10;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;
        /// <summary>
        /// Fraction of the throw animation that passes before projectiles spawn. With
        /// delayBeforeAttack 2, the axes appear at 1.1 seconds and Idle starts at 2 seconds.
        /// </summary>
        private float delayBeforeSpawnProjectile = 0.55f;
        
        private IAttackController _attackController;
        private RevengerAnimationController _animationController;
        
        private Coroutine _attackingSequence;
        private bool _isAttacking;
        
        public void Setup(IAttackController attackController, RevengerAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            // Flipping stays off for the whole throw so the sprite does not turn while aiming, and
            // StopExecute turns it back on.
            _animationController.SetEnableFlip(false);
            
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }
        
        private System.Collections.IEnumerator StartAttackingSequence()
        {
            var attackTime = delayBeforeAttack;
            // The animation is stretched to attackTime so the spawn moment lines up with the
            // wind-up.
            _animationController.PlayAnimation(RevengerAnimationEnum.ThrowAxe, attackTime);
            
            yield return new WaitForSeconds(attackTime * delayBeforeSpawnProjectile);

            StartSpawnProjectile();

            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerThrowMagic,transform);
            
            // Waits the remaining part of attackTime, so the total wait before Idle equals
            // delayBeforeAttack.
            yield return new WaitForSeconds(attackTime - attackTime * delayBeforeSpawnProjectile);
            
            _animationController.PlayAnimation(RevengerAnimationEnum.Idle);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            
            OnFinishAttack();
        }

        private void StartSpawnProjectile()
        {
            // The aim direction is taken once, so every projectile in the fan shares the same base
            // direction.
            var direction = CombatHelper.GetPlayerPositionVector2() - (Vector2)transform.position;
            // With 5 projectiles middlePoint is 2; with 6, 6/2 is 3, which is odd, so it becomes
            // (6-1)/2 = 2.
            var middlePoint = projectileCount / 2; 
            if ((projectileCount / 2) % 2 != 0)
            {
                middlePoint = (projectileCount - 1) / 2;
            }
                    
            for (int nIndex = 0; nIndex < projectileCount; nIndex++)
            {
                var prefabInstantiate = MasterObjectPooler.Instance.GetObject(attackPrefab.name, spawnPosition.position);
                prefabInstantiate.GetComponent<BulletSystem.EnemyBulletController>()
                    .SetupEnemyBullet(damage *
                                      (1 + DataManagerSystem.ItemDataManager.Instance
                                          .GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage)
                                          .GetCurrentCorruptionValue() / 100), spawnPosition.position, default, 3f);

                // The -90 offset makes the projectile's local up axis point along the aim
                // direction when it is rotated around the z axis.
                var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
                // With 5 projectiles and 10 degrees per step, indices 0 to 4 get offsets of -10,
                // -20, 0, +10 and +20 degrees.
                if (nIndex < middlePoint)
                {
                    angle -= anglePerProjectile * (nIndex + 1);
                }
                else if (nIndex > middlePoint)
                {
                    angle += anglePerProjectile * (nIndex - middlePoint);
                }

                var rotation = Quaternion.AngleAxis(angle, transform.forward);
                prefabInstantiate.transform.rotation = rotation;
                
            }
        }

        private void OnFinishAttack()
        {
            // Stops the coroutine and clears the attacking state before advancing, so
            // GetIsAttacking is already false when the next attack is chosen.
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
            _animationController.SetEnableFlip(true);
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        private void OnDisable()
        {
            // Skips cleanup on an instance that never had Setup, since StopExecute needs the
            // animation controller.
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
