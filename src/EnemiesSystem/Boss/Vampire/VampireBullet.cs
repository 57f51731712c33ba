/*
 * Pooled projectile fired by the vampire attacks. OnEnable resets its speed and, when endSpeed is
 * set, starts a delayed tween toward endSpeed. Setup parents it under the entity holder, registers
 * it with FactoryController, stores its damage and schedules its release after a lifetime.
 * SetupMissile gives it a target to steer toward for rotatingDuration. Update steers when allowed
 * and always moves it along its up axis. Hitting the player deals damage and releases it.
 * OnDisable cancels its tweens and clears the target so a reused bullet starts fresh.
 */
using CombatSystem;
using QFSW.MOP2;
using UnityEngine;
using FactorySystem;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireBullet : PoolableMonoBehaviour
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

            // An endSpeed of 0 keeps the speed constant at speed.
            if (endSpeed == 0)
            {
                return;
            }

            _speedLeanTweenId = LeanTween.delayedCall(delayBeforeChangeSpeed, () =>
            {
                // The id is overwritten with the inner tween's id, so OnDisable cancels whichever
                // stage is pending or running.
                _speedLeanTweenId = LeanTween.value(speed, endSpeed, changeSpeedDuration)
                    .setOnUpdate((float f) =>
                    {
                        _currentSpeed = f;
                    })
                    .setEase(type)
                    .id;
            }).id;
        }

        /// <summary>
        /// duration is the lifetime in seconds before the bullet releases itself, 5 by default.
        /// </summary>
        public void Setup(float damage, float duration = 5f)
        {
            transform.SetParent(ConstantData.entityHolder);
            
            // Every path that releases the bullet, timeout or hit, first removes it from this
            // list.
            FactoryController.instance.AddBulletToList(this);
            
            _currentDamage = damage;

            _durationLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                FactoryController.instance.RemoveBulletFromList(this);
                Release();
            }).id;
        }

        /// <summary>
        /// The target is fixed at call time. Steering stops once the delayed call clears
        /// _isRotating.
        /// </summary>
        public void SetupMissile(Vector3 targetPosition)
        {
            _targetPosition = targetPosition;
            _isRotating = true;

            _rotatingLeanTweenId = LeanTween.delayedCall(rotatingDuration, () =>
            {
                _isRotating = false;
            }).id;
        }

        public float GetSpeed()
        {
            return _currentSpeed;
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
            // Ignores players whose GameObject is inactive.
            if (!otherGameObject.gameObject.activeSelf)
            {
                return;
            }
            
            IActor actor = otherGameObject.gameObject.GetComponent<IActor>();
            
            // If the actor cannot take damage right now, the bullet neither deals damage nor is
            // released, and it keeps flying.
            if (actor == null || !actor.CanTakeDamage())
            {
                return;
            }
            
            actor.ReceiveDamage(_currentDamage);
            FactoryController.instance.RemoveBulletFromList(this);
            Release();
        }

        private void Update()
        {
            // A zero target means no steering. OnDisable resets the target to zero, so a reused
            // bullet does not chase an old target, and a target placed exactly at the origin is
            // not steered toward either.
            if (_targetPosition != Vector3.zero && rotatingSpeed != 0 && _isRotating)
            {
                Vector3 difference = _targetPosition - transform.position;
                
                // The −90 offset is needed because the bullet travels along transform.up while
                // Atan2 measures from the x axis. A target straight above gives rotZ 90 and a z
                // rotation of 0, so up points at it.
                float rotZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
                
                transform.rotation = Quaternion.Lerp(transform.rotation, 
                    Quaternion.Euler(0.0f, 0.0f, rotZ - 90), 
                    rotatingSpeed * Time.deltaTime);
            }
            
            // Moves every frame whether or not it is steering, at the current speed, which may be
            // tweening.
            transform.Translate( transform.up * (_currentSpeed * Time.deltaTime), Space.World);        
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_rotatingLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_speedLeanTweenId);

            _targetPosition = new Vector3();
        }
    }
}
