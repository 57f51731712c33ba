using System.Collections.Generic;
using EnemySystem.Default;
using UnityEngine;

namespace EnemiesSystem.Boss.Lich
{
    /// <summary>
    /// Plays the Lich's clips by enum. The order of the list in Awake must match the numbering of
    /// LichAnimationEnum.
    /// </summary>
    public class LichAnimationController : EnemySpriteController
    {
        [Header("Animation")][SerializeField] private Animator animator;
        [SerializeField] private AnimationClip idleAnimation;
        [SerializeField] private AnimationClip moveAnimation;
        [SerializeField] private AnimationClip delayShotChargeAnimation;
        [SerializeField] private AnimationClip teleportStartAnimation;
        [SerializeField] private AnimationClip teleportEndAnimation;
        [SerializeField] private AnimationClip curveShotReleaseAnimation;
        [SerializeField] private AnimationClip shotgunChargeAnimation;
        [SerializeField] private AnimationClip summonAnimation;
        [SerializeField] private AnimationClip deadAnimation;

        private List<AnimationClip> _animationClipList = new List<AnimationClip>();

        private float _currentAnimatorSpeed;

        private void Awake()
        {
            _animationClipList.Add(idleAnimation);
            _animationClipList.Add(moveAnimation);
            _animationClipList.Add(delayShotChargeAnimation);
            _animationClipList.Add(teleportStartAnimation);
            _animationClipList.Add(teleportEndAnimation);
            _animationClipList.Add(curveShotReleaseAnimation);
            _animationClipList.Add(shotgunChargeAnimation);
            _animationClipList.Add(summonAnimation);
            _animationClipList.Add(deadAnimation);
            OnAwakeSetup();
        }

        private void OnEnable()
        {
            OnEnableSetup();

            if (animator == null) return;
            SetActiveAnimation(true);

            PlayAnimation(LichAnimationEnum.Idle, -1f);
        }

        public void UpdateAnimationSpeed(float currentMoveSpeed, float baseMoveSpeed)
        {
            if (animator == null) return;
            // Kept as a ratio to the base speed and applied to the clips played after this call,
            // so a 50% slow halves their speed.
            _currentAnimatorSpeed = currentMoveSpeed / baseMoveSpeed;
        }

        private void SetActiveAnimation(bool isActive)
        {
            if (animator == null) return;
            animator.enabled = isActive;
        }

        /// <summary>
        /// A duration of zero or less plays the clip at the current speed; a positive one stretches
        /// the clip to fit it.
        /// </summary>
        public void PlayAnimation(LichAnimationEnum animationEnum, float duration)
        {
            if (animator == null)
            {
                return;
            }

            // Enum values with no clip are skipped silently.
            if ((int)animationEnum >= _animationClipList.Count)
            {
                return;
            }

            var targetClip = _animationClipList[(int)animationEnum];
            // Asking for the clip that is already playing does nothing, so calling it every frame
            // does not restart it.
            if (animator.GetCurrentAnimatorClipInfo(0).Length != 0 && targetClip ==
                animator.GetCurrentAnimatorClipInfo(0)[0].clip)
            {
                return;
            }

            EnemyAnimationPlayer.PlayAnimation(animator, targetClip, duration, _currentAnimatorSpeed);
        }

        public float GetAnimationLength(LichAnimationEnum animationEnum)
        {
            if ((int)animationEnum >= _animationClipList.Count)
            {
                Debug.LogError("ENUM NOT FOUND, add enum in LichAnimationEnum");
                // -1 marks an enum with no clip.
                return -1f;
            }

            return _animationClipList[(int)animationEnum].length;
        }

        private void OnDisable()
        {
            ResetVariable();
            SetActiveAnimation(false);
        }
    }
}
