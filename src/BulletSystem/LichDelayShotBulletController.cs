/*
 * Runs a two-phase enemy projectile. SetupToAssignedPosition tweens it from a start point to a
 * staging point while growing it from zero scale. It then stays still and harmless until
 * UnlockMovement lets it fly along its up axis and starts its lifetime timer. A hit on the player
 * deals damage, spawns a hit particle and returns the bullet to the pool. OnDisable cancels all
 * three tweens and re-locks it, so the next use must go through both calls again.
 */
using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace BulletSystem
{
    public class LichDelayShotBulletController : PoolableMonoBehaviour
    {
        private float _currentDamage;
        private float _currentSpeed;
        private float _bulletLifeCycle;
        private int _leanTweenScaleOnAssignedPositionId;
        private int _leanTweenAssignedPositionId;
        private int _durationLeanTweenId;
        /// <summary>
        /// Starts locked, so a freshly spawned bullet neither moves in Update nor deals damage
        /// before UnlockMovement.
        /// </summary>
        private bool _isLockMovement = true;

        public void SetupToAssignedPosition(float bulletSpeed,float bulletLifeCycle, float damage, Vector2 startPosition, Vector2 assignedPosition, float moveToAssignedPositionDuration)
        {
            _currentSpeed = bulletSpeed;
            _bulletLifeCycle = bulletLifeCycle;
            _currentDamage = damage;
            gameObject.transform.position = startPosition;
            // Starting at zero scale lets the scale tween grow it to full size over the same time
            // the move tween takes, so it reaches full size as it arrives.
            gameObject.transform.localScale = new Vector3(0,0,0);
            _leanTweenAssignedPositionId = LeanTween.move(gameObject, assignedPosition, moveToAssignedPositionDuration).id;
            _leanTweenScaleOnAssignedPositionId = LeanTween.scale(gameObject, Vector3.one, moveToAssignedPositionDuration).id;
        }

        public void UnlockMovement()
        {
            _isLockMovement = false;
            // The lifetime counts from unlock, not from spawn; when it ends, the bullet is
            // unregistered and released.
            _durationLeanTweenId = LeanTween.delayedCall(_bulletLifeCycle, () =>
            {
                FactoryController.instance.RemoveBulletFromList(this);
                Release();
            }).id;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.gameObject.CompareTag(Globals.PlayerTag)) return;
            HandleHitActor(other.gameObject);
        }

        private void HandleHitActor(GameObject otherGameObject)
        {
            // While locked, touching the player does nothing and the bullet survives.
            if (!otherGameObject.gameObject.activeSelf || _isLockMovement) return;
            var hasIActor = otherGameObject.gameObject.GetComponent<IActor>();
            if (hasIActor == null) return;
            if (!hasIActor.CanTakeDamage()) return;
            
            // Always spawns the player-hit particle at the player's position before applying
            // damage.
            MaterialManager.Instance.SpawnParticleEffect(ParticleEnum.PlayerGetHit, otherGameObject.transform.position);
            hasIActor.ReceiveDamage(_currentDamage);
            
            FactoryController.instance.RemoveBulletFromList(this);
            Release();
        }
        
        private void Update()
        {
            if (!gameObject.activeSelf) return;
            if (_isLockMovement) return;
            // The heading comes from whatever rotation the spawner set; this class never rotates
            // the bullet.
            transform.Translate(transform.up * (_currentSpeed * Time.deltaTime), Space.World);
        }
        

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenAssignedPositionId);
            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenScaleOnAssignedPositionId);
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            _currentDamage = 0;
            _currentSpeed = 0;
            _bulletLifeCycle = 0;
            // Restores the locked default, so a reused instance waits for another unlock.
            _isLockMovement = true;
        }
    }   
}
