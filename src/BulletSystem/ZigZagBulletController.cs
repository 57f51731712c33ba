/*
 * Flies a player projectile in a zigzag. It alternates its heading to either side of the rotation
 * it had at setup. Over each leg it tweens its speed from baseSpeed to maxSpeed with the set ease,
 * then turns again when that tween finishes. Enemy and bullet contacts go to the owner with damage
 * index 0 and do not end the bullet. Only the lifetime timer releases it, and OnDisable cancels
 * both tweens and clears the leg state.
 */
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using FactorySystem;

namespace BulletSystem
{
    public class ZigZagBulletController : PoolableMonoBehaviour
    {
        [SerializeField] private float baseSpeed;
        [SerializeField] private float maxSpeed;
        [SerializeField] private LeanTweenType easeType;

        private float _currentDuration;
        private IBulletOwner _bulletOwner;

        private float _angleChange;
        private float _durationBeforeChangeAngle;
        private LeanTweenType _speedType;
        private int _delayBeforeChangeAngleLeanTweenId;
        private int _bulletDurationLeanTweenId;
        private bool _isReverse;

        private float _currentSpeed;
        /// <summary>
        /// Heading captured at setup; every leg angle is measured from it, so the turns do not pile
        /// up.
        /// </summary>
        private Quaternion _default;

        private int _changeAngleCount;
        
        public void Setup(IBulletOwner bulletOwner, float bulletDuration, float angleChange, float durationBeforeChangeAngle)
        {
            _bulletOwner = bulletOwner;
            transform.SetParent(ConstantData.entityHolder);

            FactoryController.instance.AddBulletToList(this);

            _angleChange = angleChange;
            _durationBeforeChangeAngle = durationBeforeChangeAngle;

             // The lifetime timer is the only release path; it also unregisters the bullet from
             // the factory list.
             _bulletDurationLeanTweenId = LeanTween.delayedCall(bulletDuration, HandleRelease).id;

             _default = transform.rotation;

             OnChangeAngle();
        }

        private void OnChangeAngle()
        {
            if (_isReverse)
            {
                transform.rotation = _default * Quaternion.Euler(new Vector3(0, 0, _angleChange));
            }
            else
            {
                var newAngleChange = -_angleChange;
                // The first leg turns only half the angle, so the path weaves around the original
                // heading. With angleChange 30, headings run -15, +30, -30, +30 relative to
                // _default.
                if (_changeAngleCount == 0)
                {
                    newAngleChange /= 2;
                }
                transform.rotation = _default * Quaternion.Euler(new Vector3(0, 0, newAngleChange));
            }
            
            _changeAngleCount++;
            _isReverse = !_isReverse;
            
            // The speed tween doubles as the leg timer. Its completion calls OnChangeAngle, which
            // starts the next leg, so the chain runs until OnDisable cancels it. The speed
            // restarts from baseSpeed on every leg.
            _delayBeforeChangeAngleLeanTweenId = LeanTween.value(baseSpeed, maxSpeed, _durationBeforeChangeAngle).setOnUpdate(OnSpeedChange).setEase(easeType).setOnComplete(OnChangeAngle).id;
        }

        private void OnSpeedChange(float speed)
        {
            _currentSpeed = speed;
        }

        private void Update()
        {
            if (!gameObject.activeSelf) return;
            // Before Setup the speed is 0, so an enabled but unconfigured bullet stays still.
            transform.Translate(transform.up * (_currentSpeed * Time.deltaTime), Space.World);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Contacts before Setup, while no owner is set, are ignored.
            if (_bulletOwner == null) return;
            if (other.gameObject.CompareTag(Globals.EnemyTag))
            {
                var otherGameObject = other.gameObject;
                if (!otherGameObject.gameObject.activeSelf) return;
                var hasIActor = otherGameObject.gameObject.GetComponent<CombatSystem.IActor>();
                if (hasIActor == null) return;
                if (!hasIActor.CanTakeDamage()) return;
                // Unlike PlayerBulletController, repeat hits on the same enemy are not filtered
                // and no hit count is kept.
                _bulletOwner.OnHitTarget(other.gameObject, gameObject, 0);
            }
            if (other.gameObject.CompareTag(Globals.BulletTag))
            {
                _bulletOwner.OnHitTarget(other.gameObject, gameObject, 0);
            }
        }

        private void HandleRelease()
        {
            FactoryController.instance.RemoveBulletFromList(this);
            Release();
        }

        private void ResetVariable()
        {
            _currentSpeed = 0;
            _angleChange = 0;
            _durationBeforeChangeAngle = 0;
            _changeAngleCount = 0;
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_bulletDurationLeanTweenId);
            // Cancelling the speed tween ends the zigzag chain, because each leg starts from the
            // previous tween's completion.
            LeanTweenHelper.CheckAndCancelLeanTween(_delayBeforeChangeAngleLeanTweenId);
            ResetVariable();
        }
    }   
}
