/*
 * Fires the curved missile attack over a configured number of rounds. Each round aims a spawn
 * point at the player and plays the release animation. After most of the round it spawns two
 * pooled bullets angled 21 degrees either side of that aim, each targeting the player's position
 * read at the start of the round. After the last round the boss idles for a set pause, then hands
 * control back to the attack controller for the next pattern entry.
 */
using System.Collections;
using BulletSystem;
using CombatSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Lich
{
    public class LichMissileBehavior : MonoBehaviour, IAttackBehavior
    {
        [Header("Missile Attack")]
        [SerializeField] private float damage;
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private GameObject bulletSpawnPosition;
        [SerializeField] private float distanceSpawnPosition;
        [SerializeField] private float delayBetweenShoot;
        [SerializeField] private float missileProjectileCount;
        [SerializeField] private float delayAfterMoveSetComplete;
        
        private IAttackController _attackController;
        private LichAnimationController _animationController;

        private Coroutine _shootingMissileCoroutine;
        private bool _isAttacking;
        public void Setup(IAttackController attackController, LichAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _shootingMissileCoroutine = StartCoroutine(StartChargingSequence());
        }

        private IEnumerator StartChargingSequence()
        {
            // missileProjectileCount is a float, so a value of 2.5 still gives three rounds (i =
            // 0, 1, 2).
            for (var i = 0; i < missileProjectileCount; i++)
            {
                if (!_isAttacking)
                {
                    yield return null;
                }

                // The target is read before the wait, so the bullets aim at where the player stood
                // when the wind-up began.
                var targetPosition = CombatHelper.GetPlayerPositionVector2();
                var firstRotation = CombatHelper.GetRotationToTarget(transform.position, targetPosition);
                bulletSpawnPosition.transform.rotation = firstRotation;
                _animationController.PlayAnimation(LichAnimationEnum.CurveShotRelease, delayBetweenShoot);
                // The 0.68 and 0.32 waits add up to delayBetweenShoot, so each round lasts the
                // animation length passed above.
                yield return new WaitForSeconds(delayBetweenShoot * 0.68f);
                
                var firstBullet = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, bulletSpawnPosition.transform.position);
                // The +21 degree z offset tilts this bullet to one side of the aim; the second
                // bullet mirrors it at -21.
                firstBullet.transform.rotation = Quaternion.Euler(bulletSpawnPosition.transform.rotation.eulerAngles + new Vector3(0f, 0f, 21f));
                // Moving along the bullet's own up after rotating pushes it distanceSpawnPosition
                // out in its tilted direction, so the pair starts apart.
                firstBullet.transform.position += firstBullet.transform.up * distanceSpawnPosition;
                // Damage is multiplied by 1 plus the BossDamage corruption percent over 100: 10
                // damage at 30 percent becomes 13.
                firstBullet.GetComponent<EnemyBulletController>().SetupEnemyBullet(damage * (1f + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f), firstBullet.transform.position, targetPosition, 3f);

                var secondBullet = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, bulletSpawnPosition.transform.position);
                secondBullet.transform.rotation = Quaternion.Euler(bulletSpawnPosition.transform.rotation.eulerAngles + new Vector3(0f, 0f, -21f));
                secondBullet.transform.position += secondBullet.transform.up * distanceSpawnPosition;
                secondBullet.GetComponent<EnemyBulletController>().SetupEnemyBullet(damage * (1f + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f), secondBullet.transform.position, targetPosition, 3f);
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxVampireBossShoots, transform);
                yield return new WaitForSeconds(delayBetweenShoot * 0.32f);
            }
            _animationController.PlayAnimation(LichAnimationEnum.Idle, -1f);
            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            OnFinishAttack();
        }
        
        /// <summary>
        /// Stopping first clears _isAttacking before SetNextAttack prepares the next behaviour.
        /// </summary>
        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            if (_shootingMissileCoroutine != null)
            {
                StopCoroutine(_shootingMissileCoroutine);
                _shootingMissileCoroutine = null;
            }
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        /// <summary>
        /// Clears the coroutine handle and attacking flag when the boss is disabled.
        /// </summary>
        void OnDisable()
        {
            StopExecute();
        }
    }
}
