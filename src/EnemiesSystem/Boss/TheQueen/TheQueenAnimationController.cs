/*
 * Drives the queen's Animator from a fixed list of clips indexed by the integer value of
 * TheQueenAnimationEnum, so the order of the Add calls in Awake must match the enum's order. Every
 * public method except GetAnimationLength first checks for a missing animator and then does
 * nothing. Enabling the object turns the animator on and starts Idle. Disabling resets the base
 * controller's state and turns the animator off.
 */
using System.Collections.Generic;
using EnemiesSystem.Boss.TheQueen.Guardian;
using EnemySystem.Default;
using UnityEngine;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenAnimationController : EnemySpriteController
    {
        [Header("Animation")]
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private AnimationClip digUp;

        [SerializeField]
        private AnimationClip acidErupt;

        [SerializeField]
        private AnimationClip acidEruptEnd;

        [SerializeField]
        private AnimationClip shockWaveStart;

        [SerializeField]
        private AnimationClip shockWaveEnd;

        [SerializeField]
        private AnimationClip shootEgg;

        [SerializeField]
        private AnimationClip acidSpray;


        [SerializeField]
        private AnimationClip death;
        
        [SerializeField]
        private AnimationClip idle;

        /// <summary>
        /// Filled once in Awake. An enum value at or past Count is ignored by PlayAnimation and
        /// logged by GetAnimationLength.
        /// </summary>
        private readonly List<AnimationClip> _animationClipList = new();
        /// <summary>
        /// Stays 0 until UpdateAnimationSpeed is called, and is passed along to every clip started
        /// by PlayAnimation.
        /// </summary>
        private float _currentAnimatorSpeed;

        private void Awake()
        {
            _animationClipList.Add(digUp);
            _animationClipList.Add(acidErupt);
            _animationClipList.Add(acidEruptEnd);
            _animationClipList.Add(shockWaveStart);
            _animationClipList.Add(shockWaveEnd);
            _animationClipList.Add(shootEgg);
            _animationClipList.Add(acidSpray);
            _animationClipList.Add(death);
            _animationClipList.Add(idle);

            OnAwakeSetup();
        }

        private void OnEnable()
        {
            OnEnableSetup();
            
            if (animator == null)
            {
                return;
            }
            
            SetActiveAnimation(true);
            
            // Each enable starts from Idle, also after a clip was cut off by disabling the object.
            PlayAnimation(TheQueenAnimationEnum.Idle);
        }

        public void UpdateAnimationSpeed(float currentMoveSpeed, float baseMoveSpeed)
        {
            if (animator == null)
            {
                return;
            }
            // A ratio of the current to the base move speed: 3 over 2 gives 1.5.
            _currentAnimatorSpeed = currentMoveSpeed / baseMoveSpeed;
        }
        
        public void SetActiveAnimation(bool isActive)
        {
            if (animator == null)
            {
                return;
            }
            animator.enabled = isActive;
        }

        public void PlayAnimation(TheQueenAnimationEnum animationEnum, float duration = -1f)
        {
            if (animator == null)
            {
                return;
            }
            
            if ((int)animationEnum >= _animationClipList.Count)
            {
                return;
            }

            var animationClip = _animationClipList[(int)animationEnum];
            
            // Returns early when the requested clip is already the one playing on layer 0, so
            // asking for the same animation every frame does not restart it.
            if (animator.GetCurrentAnimatorClipInfo(0).Length != 0 && animationClip == animator.GetCurrentAnimatorClipInfo(0)[0].clip)
            {
                return;
            }

            // The duration, -1 by default, is passed through unchanged together with the speed
            // ratio.
            EnemyAnimationPlayer.PlayAnimation(
                animator,
                animationClip,
                duration,
                _currentAnimatorSpeed
            );
        }

        /// <summary>
        /// Returns -1 for an unknown enum. The length is divided by the animator's speed, so at
        /// speed 2 a 1 s clip reports 0.5 s.
        /// </summary>
        public float GetAnimationLength(TheQueenAnimationEnum animationEnum)
        {
            if ((int)animationEnum >= _animationClipList.Count)
            {
                Debug.LogError("ENUM NOT FOUND, add enum in RevengerAnimationEnum");
                return -1;
            }
            return _animationClipList[(int)animationEnum].length / animator.speed;
        }

        private void OnDisable()
        {
            ResetVariable();
            SetActiveAnimation(false);
        }
    }
}
