/*
 * Moves a pooled projectile along its own up direction, at a speed that can ease from speed to
 * endSpeed after a delay. Setup parents it under the entity holder, registers it with the factory
 * and schedules its release after the given lifetime. Touching an object tagged as the player
 * deals the stored damage to its IActor, if that actor can take damage. OnDisable cancels the
 * lifetime, turning and speed timers, so a reused bullet carries none of them over.
 */
using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenBullet : PoolableMonoBehaviour
    {
        [SerializeField]
        private float speed;

        [SerializeField]
        private float rotatingSpeed;

        [SerializeField]
        private float rotatingDuration;

        [Header("Additional")]
        [SerializeField]
        private float delayBeforeChangeSpeed;

        [SerializeField]
        private float endSpeed;

        [SerializeField]
        private float changeSpeedDuration;

        [SerializeField]
        private LeanTweenType type;
        
        private int _durationLeanTweenId;
        private float _currentDamage;

        private Vector3 _targetPosition;
        private bool _isRotating;
        private int _rotatingLeanTweenId;

        private float _currentSpeed;
        private int _speedLeanTweenId;

        private void OnEnable()
        {
            SetupSpeed();
        }

        public void SetupSpeed()
        {
            _currentSpeed = speed;

            // An endSpeed of 0 keeps the bullet at a constant speed.
            if (endSpeed == 0)
            {
                return;
            }

            _speedLeanTweenId = LeanTween.delayedCall(delayBeforeChangeSpeed, () =>
            {
                // Overwrites the id of the delay call so OnDisable cancels whichever stage is
                // pending.
                _speedLeanTweenId = LeanTween.value(speed, endSpeed, changeSpeedDuration)
                    .setOnUpdate(f =>
                    {
                        _currentSpeed = f;
                    }).setEase(type).id;
            }).id;
        }

        public void Setup(float damage, float duration = 5f)
        {
            transform.SetParent(ConstantData.entityHolder);
            FactoryController.instance.AddBulletToList(this);
            _currentDamage = damage;

            // The lifetime defaults to 5 s. On expiry, the bullet leaves the factory list before
            // going back to the pool.
            _durationLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                FactoryController.instance.RemoveBulletFromList(this);
                Release();
            }).id;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.CompareTag(Globals.PlayerTag))
            {
                HandleHitActor(other.gameObject);
            }
        }

        private void HandleHitActor(GameObject otherGameObject)
        {
            if (!otherGameObject.gameObject.activeSelf)
            {
                return;
            }

            var actor = otherGameObject.gameObject.GetComponent<IActor>();

            if (actor == null || !actor.CanTakeDamage())
            {
                return;
            }

            actor.ReceiveDamage(_currentDamage);
        }

        private void Update()
        {
            // Turns towards _targetPosition only when a target is set, rotatingSpeed is non-zero
            // and _isRotating is true.
            if (_targetPosition != Vector3.zero && rotatingSpeed != 0 && _isRotating)
            {
                var dir = _targetPosition - transform.position;
                var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                // Atan2 gives the angle for the x axis. Subtracting 90 degrees makes the up axis,
                // which is the direction of travel, face the target.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, angle - 90), rotatingSpeed * Time.deltaTime);
            }

            // transform.up is already a world vector, so the translation is applied in
            // Space.World.
            transform.Translate(transform.up * _currentSpeed * Time.deltaTime, Space.World);
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_rotatingLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_speedLeanTweenId);
            _targetPosition = Vector3.zero;
        }
    }
}
