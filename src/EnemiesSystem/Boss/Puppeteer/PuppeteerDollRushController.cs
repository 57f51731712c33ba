/*
 * Pooled doll projectile for the doll rush attack. It moves along the facing of rotateRef at a
 * speed that can ease from speed to endSpeed, and it passes player contacts to its owner. The
 * owner calls Setup, then SetRotation, then StartMoving. StartMoving turns the distance to the
 * player plus an extra distance into a travel time and stops the doll when that time runs out.
 * Speed setup runs again in OnEnable each time the object leaves the pool. OnDisable cancels both
 * tweens and clears the owner, movement and rotation before the object returns.
 */
using AudioSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer {
    public class PuppeteerDollRushController : PoolableMonoBehaviour {
        [SerializeField] 
        private float speed;
        [SerializeField] 
        private GameObject rotateRef;
        [Header("Additional"), SerializeField] 
        private float delayBeforeChangeSpeed;
        [SerializeField] private float endSpeed;
        [SerializeField] private float changeSpeedDuration;
        [SerializeField] private LeanTweenType type;

        private int _durationLeanTweenId;
        private float _currentSpeed;
        private int _speedLeanTweenId;
        private IBulletOwner _bulletOwner;
        private SkillSystem.DamageEffectController _damageEffectController;
        private bool _isMoving;

        private void Awake() {
            _damageEffectController = GetComponent<SkillSystem.DamageEffectController>();
        }
        
        private void OnEnable() {
            SetupSpeed();
        }

        public void SetupSpeed()
        {
            _currentSpeed = speed;
            // An endSpeed of zero keeps the speed constant, and no tween is started.
            if (endSpeed == 0)
            {
                return;
            }
            // Once the value tween starts, its id replaces the delayed call's id, so this field
            // holds whichever tween is pending when OnDisable cancels it.
            _speedLeanTweenId = LeanTween.delayedCall(delayBeforeChangeSpeed, () =>
            {
                _speedLeanTweenId = LeanTween.value(speed, endSpeed, changeSpeedDuration).setOnUpdate((float f) =>
                {
                    _currentSpeed = f;
                }).setEase(type).id;
            }).id;
        }

        public void Setup(IBulletOwner bulletOwner) {
            transform.SetParent(ConstantData.entityHolder);
            FactorySystem.FactoryController.instance.AddBulletToList(this);
            _bulletOwner = bulletOwner;
        }

        public void SetRotation(Quaternion rotation) {
            rotateRef.transform.rotation = rotation;
        }

        public void StartMoving(float addDistance) {
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossBigFireball, transform);
            _isMoving = true;
            // Travel time is the distance divided by the speed at launch. For example, 6 units to
            // the player, addDistance 2 and speed 4 give 2 s. If the speed changes during flight,
            // the doll covers a different distance in that time.
            float duration = (Vector2.Distance(transform.position, CombatSystem.CombatHelper.GetPlayerPositionVector2()) + addDistance) / _currentSpeed;
            _durationLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                _isMoving = false;
                _damageEffectController.OnEndAnimation();
            }).id;
        }
        public float GetSpeed() {
            return _currentSpeed;
        }

        #region Unity
        private void OnTriggerEnter2D(Collider2D other) {
            // Only objects tagged as the player are passed on.
            if (other.gameObject.CompareTag(Globals.PlayerTag)) {
                HandleHitActor(other.gameObject);
            }
        }

        private void HandleHitActor(GameObject otherGameObject) {
            // Contacts before Setup, or after OnDisable has cleared the owner, are ignored.
            if (_bulletOwner == null)
            {
                return;
            }
            _bulletOwner.OnHitTarget(otherGameObject, gameObject);
        }

        private void Update()
        {
            if (!_isMoving)
            {
                return;
            }
            // Moves in world space along rotateRef's up axis, so the direction set by SetRotation
            // steers the doll.
            transform.Translate(rotateRef.transform.up * _currentSpeed * Time.deltaTime, Space.World);
        }

        private void OnDisable()
        {
            FactorySystem.FactoryController.instance.RemoveBulletFromList(this);
            _isMoving = false;
            _bulletOwner = null;
            // Resets the rotation so a reused doll starts unrotated until SetRotation is called
            // again.
            rotateRef.transform.rotation = new Quaternion();
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_speedLeanTweenId);
        }
        #endregion
    }
}
