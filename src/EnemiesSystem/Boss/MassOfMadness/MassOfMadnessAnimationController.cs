/*
 * Drives the boss's main Animator from a fixed list of clips indexed by
 * MassOfMadnessAnimationEnum, and turns two mist Animators on only while the GroundChaosMistOn
 * state is requested. Awake fills the list, OnEnable re-enables the Animator and starts Idle, and
 * OnDisable resets and disables it. Attack behaviours call PlayAnimation to switch state and
 * GetAnimationLength to time their waits. UpdateAnimationSpeed stores a playback speed ratio that
 * every later PlayAnimation call passes on to EnemyAnimationPlayer, for the main clip and for both
 * mist clips.
 */
using System;
using System.Collections.Generic;
using EnemySystem.Default;
using UnityEngine;

namespace EnemiesSystem.Boss.MassOfMadness {
    public class MassOfMadnessAnimationController : EnemySpriteController {
        /// <summary>
        /// Indexed by the integer value of MassOfMadnessAnimationEnum, so the Add order in Awake
        /// decides which clip each enum value plays. An enum value at or past the list count is
        /// ignored by PlayAnimation and logged by GetAnimationLength.
        /// </summary>
        private List<AnimationClip> _animationClipList = new List<AnimationClip>();
        
        [Header("Animation")]
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip idleAnimation;
        [SerializeField] private AnimationClip walkAnimation;
        [SerializeField] private AnimationClip deadAnimationClip;
        [SerializeField] private AnimationClip groundChaosHitAnimation;
        [SerializeField] private AnimationClip groundChaosMistOnAnimation;
        [SerializeField] private AnimationClip slashBiteIdleAnimation;
        [SerializeField] private AnimationClip slashBiteRunAnimation;
        [SerializeField] private AnimationClip slashRunLoopAnimation;
        [SerializeField] private AnimationClip slashRunStartAnimation;
        [SerializeField] private AnimationClip slashStartAnimation;
        [SerializeField] private AnimationClip stickyFloorAnimation;
        [SerializeField] private AnimationClip tentacleControllingAnimation;
        [SerializeField] private AnimationClip tentacleSpawnAnimation;
        [SerializeField] private AnimationClip groundChaosAppearAnimation;
        [SerializeField] private AnimationClip tentacleSpawnRevertAnimation;
        
        [Header("Mist Animation")]
        [SerializeField] private Animator mistAnimator;
        [SerializeField] private AnimationClip mistGroundChaosMistOnAnimation;
        [SerializeField] private Animator mistAnimator2;
        [SerializeField] private AnimationClip mistGroundChaosMistOnAnimation2;

        private float _currentAnimatorSpeed;
        
        /// <summary>
        /// A null clip field is still added, so a missing assignment never shifts the indices of
        /// the clips after it.
        /// </summary>
        private void Awake() {
            _animationClipList.Add(idleAnimation);
            _animationClipList.Add(walkAnimation);
            _animationClipList.Add(deadAnimationClip);
            _animationClipList.Add(groundChaosHitAnimation);
            _animationClipList.Add(groundChaosMistOnAnimation);
            _animationClipList.Add(slashBiteIdleAnimation);
            _animationClipList.Add(slashBiteRunAnimation);
            _animationClipList.Add(slashRunLoopAnimation);
            _animationClipList.Add(slashRunStartAnimation);
            _animationClipList.Add(slashStartAnimation);
            _animationClipList.Add(stickyFloorAnimation);
            _animationClipList.Add(tentacleControllingAnimation);
            _animationClipList.Add(tentacleSpawnAnimation);
            _animationClipList.Add(groundChaosAppearAnimation);
            _animationClipList.Add(tentacleSpawnRevertAnimation);
            
            OnAwakeSetup();
        }

        private void OnEnable() {
            OnEnableSetup();
            
            // Without an Animator assigned, only the base enable setup runs and nothing is played.
            if (animator == null) {
                return;
            }
            
            SetActiveAnimation(true);
            PlayAnimation(MassOfMadnessAnimationEnum.Idle);
        }

        public void UpdateAnimationSpeed(float currentMoveSpeed, float baseMoveSpeed) {
            if (animator == null) {
                return;
            }

            // Example: a current speed of 4 over a base of 2 gives 2, which is passed as the speed
            // for later clips.
            _currentAnimatorSpeed = currentMoveSpeed / baseMoveSpeed;
        }

        public void SetActiveAnimation(bool isActive) {
            if (animator == null) {
                return;
            }
            
            animator.enabled = isActive;
        }

        /// <summary>
        /// Returns early in three cases: the Animator is missing, the enum has no clip slot, or the
        /// requested clip is already playing on layer 0. The last case keeps repeated calls from
        /// restarting the clip, and the mist objects are also left as they are.
        /// </summary>
        public void PlayAnimation(MassOfMadnessAnimationEnum animationEnum, float duration = -1f) {
            if (animator == null) {
                return;
            }

            if ((int)animationEnum >= _animationClipList.Count) {
                return;
            }
            
            AnimationClip animationClip = _animationClipList[(int)animationEnum];
            
            // Only layer 0 is checked, and only when it reports a clip, so a play right after
            // enabling never matches.
            if (animator.GetCurrentAnimatorClipInfo(0).Length != 0 && animationClip == animator.GetCurrentAnimatorClipInfo(0)[0].clip) {
                return;
            }
            
            EnemyAnimationPlayer.PlayAnimation(animator, animationClip, duration, _currentAnimatorSpeed);
            
            // Every clip other than GroundChaosMistOn hides both mist objects, so leaving the mist
            // state needs no separate call. Both mist clips are given a duration of 0.
            if (animationEnum == MassOfMadnessAnimationEnum.GroundChaosMistOn) {
                mistAnimator.gameObject.SetActive(true);
                mistAnimator2.gameObject.SetActive(true);
                EnemyAnimationPlayer.PlayAnimation(mistAnimator, mistGroundChaosMistOnAnimation, 0f, _currentAnimatorSpeed);
                EnemyAnimationPlayer.PlayAnimation(mistAnimator2, mistGroundChaosMistOnAnimation2, 0f, _currentAnimatorSpeed);
            } else {
                mistAnimator.gameObject.SetActive(false);
                mistAnimator2.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Has no Animator check, so lengths are available even when the Animator is unassigned.
        /// Callers get -1 for an enum without a clip slot.
        /// </summary>
        public float GetAnimationLength(MassOfMadnessAnimationEnum animationEnum) {
            if ((int)animationEnum >= _animationClipList.Count) {
                Debug.LogError("ENUM NOT FOUND, add enum in MassOfMadnessAnimationEnum");
                return -1f;
            }
            
            return _animationClipList[(int)animationEnum].length;
        }

        /// <summary>
        /// Mirrors OnEnable: the base state is reset first, then the Animator is switched off.
        /// </summary>
        private void OnDisable() {
            ResetVariable();
            SetActiveAnimation(false);
        }
    }
}
