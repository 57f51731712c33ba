/*
 * Moves a pooled group along its own up axis every frame and releases it after a set duration.
 * When the group is disabled, it cancels that timer and zeroes its settings. Then, 0.1 s later, it
 * releases every child that has a PoolableMonoBehaviour.
 */
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace SpawnEventSystem
{
    public class HoardController : PoolableMonoBehaviour
    {
        private float _moveSpeed, _duration;
        private int _moveLeanTweenId;

        public void Setup(float moveSpeed, float duration)
        {
            _moveSpeed = moveSpeed;
            _duration = duration;
            // The tween id is kept so OnDisable can cancel the pending release if the group is
            // disabled early.
            _moveLeanTweenId = LeanTween.delayedCall(_duration, Release).id;
        }

        private void Update()
        {
            if (!gameObject.activeSelf) return;
            transform.Translate(transform.up * (_moveSpeed * Time.deltaTime), Space.World);
        }

        private void HandleRelease()
        {
            foreach (Transform child in transform)
            {
                var enemy = child.GetComponent<PoolableMonoBehaviour>();
                if (enemy == null) continue;
                enemy.Release();
            }
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_moveLeanTweenId);
            _moveSpeed = 0;
            _duration = 0;
            LeanTween.delayedCall(0.1f, HandleRelease);
        }
    }
}
