/*
 * Fires the shotgun attack over a set number of rounds. Each round plays a charge animation, lays
 * out a fan of pooled bullets at the shoot point around the player's direction, holds them for
 * most of the charge, then unlocks them all at once. A temporary object per round works out the
 * aim and is destroyed at the end of that round. Bullets still held when the attack is stopped or
 * the object is disabled are released. After the last round the boss idles for a set pause, then
 * asks the attack controller for the next pattern entry.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Lich
{
    public class LichShotgunShotBehavior : MonoBehaviour, IAttackBehavior
    {
        [SerializeField] private float damage;
        [SerializeField] private float bulletSpeed = 6f;
        [SerializeField] private float bulletLifeCycleDuration = 3f;
        [SerializeField] private GameObject shootPosition;
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private int bulletCount;
        [SerializeField] private float delayAfterCharge;
        [SerializeField] private int roundNumber;
        /// <summary>
        /// Degrees between neighbouring bullets in the fan.
        /// </summary>
        [SerializeField] private float angle;
        /// <summary>
        /// An int, so the pause after the volley is a whole number of seconds.
        /// </summary>
        [SerializeField] private int delayAfterMoveSetComplete;
        
        private IAttackController _attackController;
        private LichAnimationController _animationController;

        private Coroutine _attackingSequence;
        /// <summary>
        /// Only the current round's unfired bullets; ReleaseBullet empties it after unlocking.
        /// </summary>
        private List<LichDelayShotBulletController> _currentBulletList = new List<LichDelayShotBulletController>();

        private bool _isAttacking;
        
        public void Setup(IAttackController attackController, LichAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }
        
        private IEnumerator StartAttackingSequence()
        {
            // SetFlip is called before flipping is disabled, and flipping is enabled again only
            // after the final pause.
            _animationController.SetFlip();
            _animationController.SetEnableFlip(false);
            for (var roundIndex = 0; roundIndex < roundNumber; roundIndex++)
            {
                _animationController.PlayAnimation(LichAnimationEnum.ShotgunCharge, delayAfterCharge);
                if (!_isAttacking)
                {
                    break;
                }
                // Bullets are held for the same 0.63 share of the charge that the wait below
                // covers, so they are in place when ReleaseBullet unlocks them.
                var tempRefGameObject = SpawnBullet(delayAfterCharge * 0.63f);
                yield return new WaitForSeconds(delayAfterCharge * 0.63f);
                ReleaseBullet();
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxVampireBossShoots, transform);
                // The 0.63 and 0.37 waits add up to delayAfterCharge, so each round lasts one
                // charge animation.
                yield return new WaitForSeconds(delayAfterCharge * 0.37f);
                Destroy(tempRefGameObject);
            }
            _animationController.PlayAnimation(LichAnimationEnum.Idle, -1f);
            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            _animationController.SetEnableFlip(true);
            OnFinishAttack();
            _attackingSequence = null;
        }

        private GameObject SpawnBullet(float prepareDuration)
        {
            // A throwaway object sits at the shoot point and is turned toward the player; only its
            // rotation is used, as the centre of the fan.
            var tempRefGameObject = new GameObject();
            tempRefGameObject.transform.SetPositionAndRotation(shootPosition.transform.position, shootPosition.transform.rotation);
            tempRefGameObject.transform.SetParent(transform);
            var playerPosition = CombatHelper.GetPlayerPositionVector2();
            var rotation = CombatHelper.GetRotationToTarget(tempRefGameObject.transform.position, playerPosition);
            tempRefGameObject.transform.rotation = rotation;
            var startRotation = tempRefGameObject.transform.rotation;
            
            // A count of zero, one or less still produces a single bullet aimed straight at the
            // player.
            if (bulletCount <= 1)
            {
                PrepareBullet(startRotation, prepareDuration);
            }
            else if (bulletCount % 2 != 0)
            {
                // Odd count: one bullet at the centre, then pairs at whole multiples of angle; 5
                // bullets with angle 15 go out at 0, 15, 30, -15 and -30 degrees.
                PrepareBullet(startRotation, prepareDuration);
                var remainingBulletCount = bulletCount - 1;
                var rotationOffset = new Vector3(0f, 0f, angle);
                // Integer halving of the remaining count: 5 bullets leave 4, giving 2 per side.
                var halfBulletCount = (remainingBulletCount) / 2;
                //bullet going up
                for (int i = 0; i < halfBulletCount; i++)
                {
                    PrepareBullet(startRotation * Quaternion.Euler(rotationOffset * (i + 1)), prepareDuration);
                }
                //bullet going down
                for (var i = 0; i < halfBulletCount; i++)
                {
                    PrepareBullet(startRotation * Quaternion.Euler(-rotationOffset * (i + 1)), prepareDuration);
                }
            }
            else
            {
                // Even count: there is no centre bullet, and the fan is offset by half an angle on
                // each side; 4 bullets with angle 15 go out at 7.5, 22.5, -7.5 and -22.5 degrees.
                var rotationOffset = new Vector3(0f, 0f, angle);
                var halfBulletCount = (bulletCount) / 2;
                var firstRotation = startRotation * Quaternion.Euler(rotationOffset / 2);
                var secondRotation = startRotation * Quaternion.Euler(-rotationOffset / 2);
                //bullet going up
                for (var i = 0; i < halfBulletCount; i++)
                {
                    PrepareBullet(firstRotation * Quaternion.Euler(rotationOffset * i), prepareDuration);
                }
                //bullet going down
                for (var i = 0; i < halfBulletCount; i++)
                {
                    PrepareBullet(secondRotation * Quaternion.Euler(-rotationOffset * i), prepareDuration);
                }
            }
            return tempRefGameObject;
        }

        private void PrepareBullet(Quaternion rotation, float prepareDuration)
        {
            var bulletGameObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
            bulletGameObject.transform.SetParent(ConstantData.entityHolder);
            var bullet = bulletGameObject.GetComponent<LichDelayShotBulletController>();
            // Start and end are the same shoot point, so, unlike the ring attack, no spread comes
            // from the assigned position; damage scales with the BossDamage corruption percentage.
            bullet.SetupToAssignedPosition(bulletSpeed, bulletLifeCycleDuration, damage * (1f + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f), shootPosition.transform.position, shootPosition.transform.position, prepareDuration);
            // The rotation is set after setup and gives each bullet its direction within the fan.
            bulletGameObject.transform.rotation = rotation;
            _currentBulletList.Add(bulletGameObject.GetComponent<LichDelayShotBulletController>());
        }

        private void ReleaseBullet()
        {
            foreach (var bullet in _currentBulletList)
            {
                // Every held bullet is unlocked on the same frame, so the fan leaves as one blast.
                bullet.UnlockMovement();
            }
            _currentBulletList.Clear();
        }
        
        /// <summary>
        /// StopExecute runs first, clearing _isAttacking before SetNextAttack prepares the next
        /// pattern entry.
        /// </summary>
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

            foreach (var bullet in _currentBulletList)
            {
                //instantly remove bullet to avoid release after script is destroyed
                FactoryController.instance.RemoveBulletFromList(bullet);
                bullet.Release();
            }
            _currentBulletList.Clear();
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        /// <summary>
        /// Releases any bullets still held if the boss is disabled mid-round.
        /// </summary>
        void OnDisable()
        {
            StopExecute();
        }
    }
}
