/*
 * Moves a pooled projectile in a straight line to a given point with a LeanTween move. Its speed
 * is chosen each time the object is enabled. The projectile stays registered in the factory's
 * bullet list until HandleRelease returns it to the pool.
 */
using System;
using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using SkillSystem;
using Utilities;

namespace MagicSystem
{
    public class BulletToPositionController : PoolableMonoBehaviour
    {
        [SerializeField]
        private float baseSpeed;
        [SerializeField]
        private float maxSpeed;
        [SerializeField]
        private bool isRandomSpeed;

        private float _currentSpeed;
        private float _currentDuration;
        private EffectOnCollideController _effectOnCollideController;
        private int _bulletMoveLeanTweenId;
        
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
        }

        public void Setup(Vector2 targetPosition = default)
        {
            transform.SetParent(ConstantData.entityHolder);
            FactoryController.instance.AddBulletToList(this);
            // Travel time is distance over speed, so 10 units at speed 5 takes 2 s. The speed is
            // set in OnEnable, so Setup has to follow activation.
            _currentDuration = Vector2.Distance(transform.position, targetPosition) / _currentSpeed;
            _bulletMoveLeanTweenId = LeanTween.move(gameObject, targetPosition, _currentDuration).id;
        }

        public float GetDuration()
        {
            return _currentDuration;
        }

        private void OnEnable()
        {
            _currentSpeed = baseSpeed;

            if (isRandomSpeed == false)
            {
                return;
            }

            // With random speed enabled, each reuse picks a value between baseSpeed and maxSpeed.
            _currentSpeed = UnityEngine.Random.Range(baseSpeed, maxSpeed);
        }

        public void HandleRelease()
        {
            FactoryController.instance.RemoveBulletFromList(this);
            Release();
        }

        private void OnDisable()
        {
            // Stops the move tween so a released projectile is no longer moved while it sits in
            // the pool.
            LeanTweenHelper.CheckAndCancelLeanTween(_bulletMoveLeanTweenId);
        }
    }
}
