/*
 * Plays the Revenger boss's animation clips through the shared enemy animation player. Awake fills
 * a clip list whose index order is the lookup key for RevengerAnimationEnum values, and OnEnable
 * turns the Animator on and starts Idle. Move speed updates store a speed ratio that later
 * PlayAnimation calls pass to the player, and OnDisable turns the Animator off again.
 */
using System.Collections.Generic;
using EnemySystem.Default;
using UnityEngine;
using UnityEngine.Serialization;

namespace EnemiesSystem.Boss.Revenger
{
    public class RevengerAnimationController : EnemySpriteController
    {
        [Header("Animation")][SerializeField] private Animator animator;
        [SerializeField] private AnimationClip idleAnimation;
        [SerializeField] private AnimationClip moveAnimation;
        [SerializeField] private AnimationClip prepareChargeAnimation;
        [SerializeField] private AnimationClip chargeAnimation;
        [SerializeField] private AnimationClip recoveryAnimation;
        [SerializeField] private AnimationClip axeThrowAnimation;
        [SerializeField] private AnimationClip groundSlamAnimation;
        [SerializeField] private AnimationClip deadAnimation;
        
        /// <summary>
        /// Filled once in Awake, in the same order as the enum values that index it, so adding a
        /// clip means adding the enum value and the Add call at the matching position.
        /// </summary>
        private List<AnimationClip> _animationClipList = new List<AnimationClip>();
        
        private float _currentAnimatorSpeed;

        private void Awake()
        {
            _animationClipList.Add(idleAnimation);
            _animationClipList.Add(moveAnimation);
            _animationClipList.Add(prepareChargeAnimation);
            _animationClipList.Add(chargeAnimation);
            _animationClipList.Add(recoveryAnimation);
            _animationClipList.Add(axeThrowAnimation);
            _animationClipList.Add(groundSlamAnimation);
            _animationClipList.Add(deadAnimation);
            OnAwakeSetup();
        }

        private void OnEnable()
        {
            OnEnableSetup();

            if (animator == null) return;
            SetActiveAnimation(true);
            
            // Runs after SetActiveAnimation so the Animator is enabled before the first clip is
            // requested on each spawn.
            PlayAnimation(RevengerAnimationEnum.Idle);
        }

        public void UpdateAnimationSpeed(float currentMoveSpeed, float baseMoveSpeed)
        {
            if (animator == null) return;
            // Stored only as a ratio, for example 1.5 current over 3 base gives 0.5. It is not
            // applied to the Animator here; it reaches the Animator with the next PlayAnimation
            // call.
            _currentAnimatorSpeed = currentMoveSpeed / baseMoveSpeed;
        }

        public void SetActiveAnimation(bool isActive)
        {
            if (animator == null) return;
            animator.enabled = isActive;
        }

        public void PlayAnimation(RevengerAnimationEnum animationEnum, float duration = -1f)
        {
            if (animator == null)
            {
                return;
            }
            
            // Enum values past the last loaded clip are ignored instead of indexing out of range.
            if (animationEnum >= (RevengerAnimationEnum)_animationClipList.Count)
            {
                return;
            }

            var targetClip = _animationClipList[(int)animationEnum];
            // Skips the request when layer 0 is already showing this clip, so repeated calls each
            // frame do not restart it.
            if (animator.GetCurrentAnimatorClipInfo(0).Length!= 0 && targetClip ==
                animator.GetCurrentAnimatorClipInfo(0)[0].clip)
            {
                return;
            }

            
            EnemyAnimationPlayer.PlayAnimation(animator, targetClip, duration, _currentAnimatorSpeed);
        }

        public float GetAnimationLength(RevengerAnimationEnum animationEnum)
        {
            if (animationEnum >= (RevengerAnimationEnum)_animationClipList.Count)
            {
                Debug.LogError("ENUM NOT FOUND, add enum in RevengerAnimationEnum");
                return -1;
            }
    
            // Gives the clip's real playback time at the Animator's current speed, for example a 2
            // second clip at speed 2 gives 1 second. It returns -1 for an unknown enum.
            return _animationClipList[(int)animationEnum].length / animator.speed;
        }

        private void OnDisable()
        {
            ResetVariable();
            SetActiveAnimation(false);
        }
    }
    
}
