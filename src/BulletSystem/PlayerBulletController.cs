/*
 * Moves a player projectile and reports its contacts to an IBulletOwner, passing a damage index.
 * Movement modes combine: straight flight at a fixed, random or eased speed; missile homing toward
 * a point or a live target over a timed window; queued delayed turns; and a random walk that
 * tweens between random points a fixed distance apart. Colliders on child objects feed the same
 * trigger check through IParentCollider. Update does nothing until a setup call gives a nonzero
 * duration. OnDisable cancels every tween, unregisters from FactoryController and restores
 * defaults.
 */
using System.Collections.Generic;
using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace BulletSystem
{
    public class PlayerBulletController : PoolableMonoBehaviour, IParentCollider
    {
        [SerializeField] private float baseSpeed;
        [SerializeField] private float maxSpeed;
        [SerializeField] private bool isRandomSpeed;
        
        [Space]
        [Header("Missile")]
        [SerializeField] private bool isMissile;
        [SerializeField] private float rotateSpeed;
        [SerializeField] private float delayBeforeRotate;
        [SerializeField] private float rotateDuration;
        
        [Header("Other")]
        [SerializeField] private bool isNotMoveForward;
        
        [Space]
        [Header("BulletSpeedLeanTweenType")]
        [SerializeField] private float endSpeed;
        [SerializeField] private LeanTweenType bulletSpeedEaseType;
        [SerializeField] private float bulletSpeedChangeDuration;
        
        [Space]
        [Header("Rotate")]
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private float _rotateSpeed;
        
        /// <summary>
        /// Inspector value of isNotMoveForward, kept so OnDisable can undo SetStopMoving or
        /// SetDelayStopMoving.
        /// </summary>
        private bool _defaultIsNotMoveForward;
        
        private bool _isRotating = false;
        private Vector2 _currentTargetPosition;
        private GameObject _currentTargetGameObject;
        private float _currentSpeed;
        private int _durationLeanTweenId;
        private int _currentHitCount = 0;
        /// <summary>
        /// Only the most recent enemy is remembered, so an enemy is skipped on consecutive contacts
        /// but can be hit again after the bullet touches another one.
        /// </summary>
        private GameObject _lastEnemyHit;
        private IBulletOwner _bulletOwner;
        private int _delayRotateLeannTweenId;
        private int _missileStartDelayLeanTweenId;
        private float _currentDuration;
        private int _bulletMoveLeanTweenId;
        private int _bulletSpeedChangeLeanTweenId;
        private int _bulletDelayStopMovingLeanTweenId;
        private float _currentAddSpeed;
        private ChildColliderController[] _childColliderControllerList;
        private int _damageIndex;
        
        private int _currentRotateIndex;
        private float _distance;
        private int _rotateCount;

        /// <summary>
        /// Pending turns, started one at a time as each rotation tween completes.
        /// </summary>
        private Queue<RotationDetail> _rotationDetailList = new();

        private void Awake()
        {
            _defaultIsNotMoveForward = isNotMoveForward;
            // Each child collider gets this object, so its triggers reach CheckTrigger just like
            // the bullet's own collider.
            _childColliderControllerList = GetComponentsInChildren<ChildColliderController>();
            foreach (var childColliderController in _childColliderControllerList)
            {
                childColliderController.Setup(this);
            }
        }

        public void SetupPlayerBullet(IBulletOwner bulletOwner, float addBulletSpeed,
            float bulletDuration = 5f, Transform parent = null, int damageIndex = 0)
        {
            _bulletOwner = bulletOwner;
            _currentAddSpeed = addBulletSpeed;
            _damageIndex = damageIndex;
            _currentDuration = bulletDuration;
            
            // A non-null parent is not applied here; the bullet keeps the parent it already has.
            if (parent == null) transform.SetParent(ConstantData.entityHolder);

            FactoryController.instance.AddBulletToList(this);
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);

             // Release alone is enough here because OnDisable removes the bullet from the factory
             // list.
             _durationLeanTweenId = LeanTween.delayedCall(bulletDuration, Release).id;
             
            // The speed depends on _currentAddSpeed, so it must be computed after that field is
            // set.
            SetSpeed();
        }

        private void SetSpeed()
        {
            // notUsed means a constant speed; any other ease tweens the speed from baseSpeed to
            // endSpeed, both plus the added speed.
            if(bulletSpeedEaseType == LeanTweenType.notUsed)
            {
                _currentSpeed = baseSpeed;
                if (isRandomSpeed) {
                    _currentSpeed = Random.Range(baseSpeed, maxSpeed);
                }

                // With a random range of 4 to 6 and an added speed of 1, the final speed falls
                // between 5 and 7.
                _currentSpeed += _currentAddSpeed;
            }
            else
            {
                // Example: base 5, end 10, added 2 and a duration of 1 ramp the speed from 7 to 12
                // over one second, eased by bulletSpeedEaseType.
                _bulletSpeedChangeLeanTweenId = LeanTween.value(baseSpeed + _currentAddSpeed, endSpeed + _currentAddSpeed, bulletSpeedChangeDuration).setEase(bulletSpeedEaseType).setOnUpdate((float newSpeed) =>
                {
                    _currentSpeed = newSpeed;
                }).id;
            }
        }

        public void SetDelayStopMoving(float duration)
        {
            _bulletDelayStopMovingLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                SetStopMoving(true);
            }).id;
        }

        public void SetStopMoving(bool isStopMoving)
        {
            isNotMoveForward = isStopMoving;
        }

        public void SetupMissile(Vector2 targetPosition, GameObject targetGameObject = null)
        {
            _currentTargetPosition = targetPosition;
            _currentTargetGameObject = targetGameObject;
            // Recomputes the speed, starting a new eased speed tween when an ease type is set.
            SetSpeed();

            _missileStartDelayLeanTweenId = LeanTween.delayedCall(delayBeforeRotate, () =>
            {
                _isRotating = true;
            }).id;
            
            // The start and stop callbacks keep separate ids, so both can be cancelled. Example:
            // delay 0.5 and duration 1 give homing from 0.5 to 1.5.
            _delayRotateLeannTweenId = LeanTween.delayedCall(rotateDuration + delayBeforeRotate, () =>
            {
                _isRotating = false;
            }).id;
        }

        public void SetDelayInstantRotate(float angle, float duration)
        {
            // One instant turn of the given angle about Z after the delay. It writes the same id
            // field that SetDelayRotate checks before deciding to queue.
            _delayRotateLeannTweenId = LeanTween.delayedCall(duration, () =>
            {
                transform.rotation *= Quaternion.Euler(new Vector3(0, 0, angle));
            }).id;
        }

        public void SetDelayRotate(float angle, float delayDuration, float rotateDuration)
        {
            var rotationDetail = new RotationDetail()
            {
                Angle = angle,
                DelayDuration = delayDuration,
                RotateDuration = rotateDuration
            };

            // While that id still names a live tween, the new turn is queued and run later by
            // CheckRotateQue, so turns happen one after another instead of overlapping.
            if (LeanTween.descr(_delayRotateLeannTweenId) != null)
            {
                _rotationDetailList.Enqueue(rotationDetail);
                return;
            }
            HandleDelayRotate(rotationDetail);
        }

        private void HandleDelayRotate(RotationDetail rotationDetail)
        {
            _delayRotateLeannTweenId = LeanTween.delayedCall(rotationDetail.DelayDuration, () =>
            {
                // The target angle is read when the delay ends, so each turn adds to the heading
                // at that moment; a heading of 90 plus an angle of 45 tweens to 135.
                _delayRotateLeannTweenId = LeanTween.rotateZ(gameObject, transform.rotation.eulerAngles.z + rotationDetail.Angle, rotationDetail.RotateDuration).setOnComplete(CheckRotateQue).id;
            }).id;
        }

        private void CheckRotateQue()
        {
            // An empty queue ends the chain.
            if (_rotationDetailList.Count <= 0) return;
            HandleDelayRotate(_rotationDetailList.Dequeue());
        }

        public void SetupWithAngleAndDistance(float distance, int rotateCount, IBulletOwner bulletOwner)
        {
            _distance = distance;
            _rotateCount = rotateCount;
            _bulletOwner = bulletOwner;

            transform.SetParent(ConstantData.entityHolder);
            FactoryController.instance.AddBulletToList(this);
            SetSpeed();
            HandleRotateCount();
        }

        private void HandleRotateCount()
        {
            // The index starts at 0 and the check is strict, so rotateCount 2 gives three hops
            // before Release.
            if (_currentRotateIndex > _rotateCount)
            {
                Release();
                return;
            }

            _currentRotateIndex++;
            
            // Sine drives x and cosine drives y, so angle 0 points straight up. Every hop target
            // lies exactly _distance from the current position.
            var randomAngle = Random.value * 360;
            Vector2 pos;
            pos.x = transform.position.x + _distance * Mathf.Sin(randomAngle * Mathf.Deg2Rad);
            pos.y = transform.position.y + _distance * Mathf.Cos(randomAngle * Mathf.Deg2Rad);
            
            // The hop time is distance divided by speed; for example, a distance of 3 at speed 6
            // gives 0.5 s. Each hop's completion starts the next one.
            _currentDuration = Vector2.Distance(transform.position, pos) / _currentSpeed;
            _bulletMoveLeanTweenId =
                LeanTween.move(gameObject, pos, _currentDuration).setOnComplete(HandleRotateCount).id;
        }

        /// <summary>
        /// Returns the lifetime from setup, or in random-walk mode the time of the latest hop.
        /// </summary>
        public float GetDuration()
        {
            return _currentDuration;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            CheckTrigger(other);
        }

        public void OnChildTriggerEnter2D(Collider2D other)
        {
            CheckTrigger(other);
        }

        public void CheckTrigger(Collider2D other)
        {
            // Contacts before setup, or after OnDisable clears the owner, are ignored.
            if (_bulletOwner == null) return;
            if (other.gameObject.CompareTag(Globals.EnemyTag))
            {
                var otherGameObject = other.gameObject;
                if (!otherGameObject.gameObject.activeSelf) return;
                if (_lastEnemyHit == otherGameObject.gameObject) return;
                var hasIActor = otherGameObject.gameObject.GetComponent<IActor>();
                if (hasIActor == null) return;
                if (!hasIActor.CanTakeDamage()) return;
                // Hit bookkeeping and the owner notification happen only after every check passes.
                _lastEnemyHit = otherGameObject.gameObject;
                _currentHitCount++;
                _bulletOwner.OnHitTarget(other.gameObject, gameObject, _damageIndex);
            }
            // Bullet-tagged contacts go straight to the owner, without the enemy checks, and are
            // not counted as hits.
            if (other.gameObject.CompareTag(Globals.BulletTag))
            {
                _bulletOwner.OnHitTarget(other.gameObject, gameObject, _damageIndex);
            }
        }

        public int GetCurrentHitCount()
        {
            return _currentHitCount;
        }

        public GameObject GetLastEnemyHit()
        {
            return _lastEnemyHit;
        }

        public virtual void Update()
        {
            // Zero until a setup call or a random-walk hop sets it, and OnDisable zeroes it again,
            // so a pooled bullet neither moves nor spins before setup.
            if (_currentDuration == 0) return;
            
            if (!gameObject.activeSelf) return;

            if (_spriteRenderer != null && _rotateSpeed != 0)
            {
                var speedMultiplier = 50f; 
                // Only the child sprite spins, so the flight direction taken from transform.up is
                // unchanged.
                _spriteRenderer.transform.Rotate(new Vector3(0,0,_rotateSpeed * speedMultiplier * Time.deltaTime));
            }
            
            if (_isRotating && isMissile)
            {
                var toRotate = CombatHelper.GetRotationToTarget(transform.position, _currentTargetPosition);
                // A live target overrides the stored point, so the missile follows a moving
                // target.
                if (_currentTargetGameObject != null)
                {
                    toRotate = CombatHelper.GetRotationToTarget(transform.position, _currentTargetGameObject.transform.position);
                }
                transform.rotation = Quaternion.Lerp(transform.rotation, toRotate, rotateSpeed * Time.deltaTime);
            }
            if (isNotMoveForward) return;
            transform.Translate(transform.up * (_currentSpeed * Time.deltaTime), Space.World);
        }

        public float GetCurrentSpeed()
        {
            return _currentSpeed;
        }

        private void OnDisable()
        {
            // Unregistering here covers every release path, including the lifetime timer.
            FactoryController.instance.RemoveBulletFromList(this);
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayRotateLeannTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_missileStartDelayLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_bulletMoveLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_bulletSpeedChangeLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_bulletDelayStopMovingLeanTweenId);
            isNotMoveForward = _defaultIsNotMoveForward;
            _rotationDetailList.Clear();
            _currentDuration = 0;
            _currentTargetPosition = Vector2.zero;
            _lastEnemyHit = null;
            _currentHitCount = 0;
            _bulletOwner = null;
            _isRotating = false;
            _currentAddSpeed = 0;
            _currentRotateIndex = 0;
            _distance = 0;
            _rotateCount = 0;
        }
    }   
}
