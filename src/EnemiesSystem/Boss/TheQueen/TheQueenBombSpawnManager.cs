/*
 * Controls one pooled falling egg. Setup places it on its landing point, plays the fall clip over
 * its own length, then plays the hatch clip over hatchDuration and releases the egg back to the
 * pool once the hatch time is over. One tween id field holds the fall timer and then the hatch
 * timer, so OnDisable cancels whichever is pending. OnDisable also removes the egg from the
 * factory's bullet list.
 */
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenBombSpawnManager : PoolableMonoBehaviour
    {
        [Header("Animation")]
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private AnimationClip fallAnimation;

        [SerializeField]
        private AnimationClip hatchAnimation;

        private int _durationLeanTweenId;
        private Vector3 _targetPosition;
        private bool _isRotating;
        private int _rotatingLeanTweenId;
        private int _moveLeanTweenId;

        private IBulletOwner _bulletOwner;

        public void Setup(Vector3 targetPosition, IBulletOwner bulletOwner, float hatchDuration)
        {
            transform.position = targetPosition;
            _bulletOwner = bulletOwner;

            _durationLeanTweenId = LeanTween.delayedCall(fallAnimation.length, () =>
            {
                EnemyAnimationPlayer.PlayAnimation(
                    animator,
                    hatchAnimation,
                    hatchDuration
                );
                _durationLeanTweenId = LeanTween.delayedCall(hatchDuration, Release).id;
            }).id;
            
            EnemyAnimationPlayer.PlayAnimation(
                animator,
                fallAnimation,
                fallAnimation.length
            );
        }

        public float GetFallDuration()
        {
            // TheQueenBombSpawnAttack reads this value to time its landing effects.
            return fallAnimation.length;
        }

        private void OnDisable()
        {
            FactorySystem.FactoryController.instance.RemoveBulletFromList(this);
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            _targetPosition = Vector3.zero;
        }
    }
}
