/*
 * Flies an enemy projectile along its up axis and damages the first active player-tagged actor it
 * touches that can take damage. The projectile returns itself to the pool on that hit, or when its
 * lifetime timer fires. A missile variant also steers toward a fixed target point for a timed
 * window. SetupEnemyBullet has to run after the object is taken from the pool: OnEnable only picks
 * the speed, while setup places, aims and registers the bullet with FactoryController. OnDisable
 * cancels pending LeanTween callbacks and clears per-shot state, so a reused instance starts
 * fresh.
 */
using CombatSystem;
using FactorySystem;
using UnityEngine;
using Utilities;
using QFSW.MOP2;

namespace BulletSystem
{
    public class EnemyBulletController : PoolableMonoBehaviour
    {
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        [SerializeField] public bool IsDestroyable = true;

        /// <summary>
        /// Used as the speed when isRandomSpeed is false; otherwise it is the lower bound of the
        /// random range.
        /// </summary>
        [SerializeField] private float baseSpeed;
        [SerializeField] private float maxSpeed;
        /// <summary>
        /// When true, OnEnable draws a speed between baseSpeed and maxSpeed; for example, 4 and 6
        /// give any float from 4 to 6.
        /// </summary>
        [SerializeField] private bool isRandomSpeed;
        
        [Space]
        [Header("Missile")]
        [SerializeField] private bool isMissile;
        [SerializeField] private float rotateSpeed;
        /// <summary>
        /// Seconds after setup before homing starts; rotateDuration then sets how long homing
        /// lasts.
        /// </summary>
        [SerializeField] private float delayBeforeRotate;
        [SerializeField] private float rotateDuration;
        
        [Header("Particle")]
        [SerializeField] private ParticleEnum particleType;
        
        private float _currentDamage;
        private float _currentSpeed;
        /// <summary>
        /// Id of the pending lifetime callback, replaced whenever setup or SetLockMovement restarts
        /// the lifetime.
        /// </summary>
        private int _durationLeanTweenId;
        /// <summary>
        /// Kept so that unlocking can restart the lifetime with the duration given at setup.
        /// </summary>
        private float _duration;
        private Vector2 _currentTargetPosition;
        /// <summary>
        /// Holds the delay tween id first, then the id of the nested stop tween once the delay
        /// fires, so OnDisable cancels whichever stage is pending.
        /// </summary>
        private int _delayRotateLeanTweenId;
        private bool _isRotating = false;
        
        /// <summary>
        /// While true, Update still steers a missile but skips the forward translation.
        /// </summary>
        private bool _isLockMovement = false;

        /// <summary>
        /// The default vectors are (0,0), so a call with only damage spawns the bullet at the
        /// origin.
        /// </summary>
        public void SetupEnemyBullet(float damage, Vector2 startPosition = new(),
            Vector2 targetPosition = new(), float duration = 3f)
        {
            transform.position = startPosition;
            _currentDamage = damage;
            _duration = duration;

            // Non-missiles get their heading once here; missiles keep their current rotation until
            // the homing window begins.
            if (!isMissile) transform.rotation = CombatHelper.GetRotationToTarget(transform.position, targetPosition);
            else
            {
                _currentTargetPosition = targetPosition;
                // Two chained delayed calls. With a delay of 0.5 and rotateDuration 1, _isRotating
                // is true from 0.5 s to 1.5 s after setup.
                _delayRotateLeanTweenId = LeanTween.delayedCall(delayBeforeRotate, () =>
                {
                    _isRotating = true;
                    _delayRotateLeanTweenId = LeanTween.delayedCall(rotateDuration, () =>
                    {
                        _isRotating = false;
                    }).id;
                }).id;
            }

            transform.SetParent(ConstantData.entityHolder);
            FactoryController.instance.AddBulletToList(this);
            
            // Cancels a lifetime timer left from an earlier setup, so only one release callback is
            // pending.
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            _durationLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                FactoryController.instance.RemoveBulletFromList(this);
                Release();
            }).id;
        }

        /// <summary>
        /// Locking restarts a fixed 3 second lifetime, while unlocking restarts the lifetime
        /// with the duration given at setup.
        /// </summary>
        public void SetLockMovement(bool isLockMovement)
        {
            _isLockMovement = isLockMovement;
            if (!isLockMovement)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
                _durationLeanTweenId = LeanTween.delayedCall(_duration, () =>
                {
                    FactoryController.instance.RemoveBulletFromList(this);
                    Release();
                }).id;
            }
            else
            {
                LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
                _durationLeanTweenId = LeanTween.delayedCall(3.0f, () =>
                {
                    FactoryController.instance.RemoveBulletFromList(this);
                    Release();
                }).id;
            }
        }

        public virtual void OnEnable()
        {
            // Runs on every reactivation from the pool, so a random-speed bullet gets a new speed
            // each time it is reused.
            _currentSpeed = baseSpeed;
            
            if (isRandomSpeed) {
                _currentSpeed = Random.Range(baseSpeed, maxSpeed);
            }
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.gameObject.CompareTag(Globals.PlayerTag)) return;
            HandleHitActor(other.gameObject);
        }
        
        private void HandleHitActor(GameObject otherGameObject)
        {
            // If the player is inactive, lacks an IActor or cannot take damage, the bullet passes
            // through and stays alive.
            if (!otherGameObject.gameObject.activeSelf) return;
            var hasIActor = otherGameObject.gameObject.GetComponent<IActor>();
            if (hasIActor == null) return;
            if (!hasIActor.CanTakeDamage()) return;
            
            // The particle spawns at the player's position, not the bullet's; ParticleEnum.Non
            // turns it off.
            if(particleType != ParticleEnum.Non) MaterialManager.Instance.SpawnParticleEffect(particleType, otherGameObject.transform.position);
            hasIActor.ReceiveDamage(_currentDamage);
            
            FactoryController.instance.RemoveBulletFromList(this);
            Release();
        }
        
        private void Update()
        {
            if (!gameObject.activeSelf) return;

            if (isMissile && _isRotating)
            {
                Quaternion targetRotation = CombatHelper.GetRotationToTarget(transform.position, _currentTargetPosition);
                // The Lerp factor is rotateSpeed times frame time. At 60 fps with rotateSpeed 6,
                // each frame closes about a tenth of the remaining angle, and t is clamped to 1.
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotateSpeed * Time.deltaTime);
            }
            
            if (_isLockMovement) return;
            // Moves along the current facing in world space, so steering done above changes the
            // path in the same frame.
            transform.Translate(transform.up * _currentSpeed * Time.deltaTime, Space.World);
        }

        private void OnDisable()
        {
            // Cancelling both timers stops a stale callback from releasing or toggling rotation on
            // the instance after it is reused.
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayRotateLeanTweenId);
            _currentDamage = 0;
            _currentTargetPosition = Vector2.zero;
            _isRotating = false;
            _isLockMovement = false;
        }
    }   
}
