/*
 * Plays the vampire boss's animation clips by enum value through a shared animator helper. On
 * Awake it fills a clip list whose positions line up with VampireAnimationEnum values.
 * PlayAnimation looks up a clip by index and ignores a request for the clip already playing on
 * layer 0. It passes a speed ratio set by UpdateAnimationSpeed. Enabling activates the animator
 * and starts idle; disabling resets the base state and turns the animator off.
 */
using System.Collections.Generic;
using EnemySystem.Default;
using UnityEngine;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireAnimationController : EnemySpriteController
    {
        [Header("Animation")]
        [SerializeField] private Animator animator;

        [SerializeField] private AnimationClip idleAnimation;
        [SerializeField] private AnimationClip deadAnimation;
        [SerializeField] private AnimationClip burstStartAnimation;
        [SerializeField] private AnimationClip burstLoopAnimation;
        [SerializeField] private AnimationClip burstEndAnimation;
        [SerializeField] private AnimationClip frenzyStartAnimation;
        [SerializeField] private AnimationClip frenzyTakeOffAnimation;
        [SerializeField] private AnimationClip frenzyLoopAnimation;
        [SerializeField] private AnimationClip frenzyEndAnimation;
        [SerializeField] private AnimationClip lanceStartAnimation;
        [SerializeField] private AnimationClip lanceLoopAnimation;
        [SerializeField] private AnimationClip lanceEndAnimation;
        [SerializeField] private AnimationClip summonBatStartAnimation;
        [SerializeField] private AnimationClip summonBatLoopAnimation;
        [SerializeField] private AnimationClip summonBatEndAnimation;

        /// <summary>
        /// Indexed by casting a VampireAnimationEnum value to int, so list position equals enum
        /// value.
        /// </summary>
        private List<AnimationClip> _animationClipList = new List<AnimationClip>();

        private float _currentAnimatorSpeed;

        #region Overrides

        private void Awake()
        {
            // The order of these Add calls must match the order of VampireAnimationEnum. An
            // unassigned clip still takes its slot as null, which keeps the later indices aligned.
            _animationClipList.Add(idleAnimation);
            _animationClipList.Add(deadAnimation);
            _animationClipList.Add(burstStartAnimation);
            _animationClipList.Add(burstLoopAnimation);
            _animationClipList.Add(burstEndAnimation);
            _animationClipList.Add(frenzyStartAnimation);
            _animationClipList.Add(frenzyTakeOffAnimation);
            _animationClipList.Add(frenzyLoopAnimation);
            _animationClipList.Add(frenzyEndAnimation);
            _animationClipList.Add(lanceStartAnimation);
            _animationClipList.Add(lanceLoopAnimation);
            _animationClipList.Add(lanceEndAnimation);
            _animationClipList.Add(summonBatStartAnimation);
            _animationClipList.Add(summonBatLoopAnimation);
            _animationClipList.Add(summonBatEndAnimation);

            OnAwakeSetup();
        }

        private void OnEnable()
        {
            OnEnableSetup();

            // With no animator assigned, enabling only runs the base setup.
            if (animator == null) return;

            SetActiveAnimation(true);
            PlayAnimation(VampireAnimationEnum.Idle);
        }

        #endregion
        
        public void UpdateAnimationSpeed(float currentMoveSpeed, float baseMoveSpeed)
        {
            if(animator == null) return;
            // A ratio of current to base speed. For example, current 3 and base 2 gives 1.5. It is
            // used by later PlayAnimation calls and does not change the clip already playing.
            // baseMoveSpeed must be non-zero.
            _currentAnimatorSpeed = currentMoveSpeed / baseMoveSpeed;
        }

        public void SetActiveAnimation(bool isActive)
        {
            if(animator == null) return;
            animator.enabled = isActive;
        }

        public void PlayAnimation(VampireAnimationEnum animationEnum, float duration = -1)
        {
            if(animator == null) return;
            // An enum value past the list's end is ignored without playing anything.
            if ((int)animationEnum >= _animationClipList.Count) return;

            var targetClip = _animationClipList[(int)animationEnum];
            // Requesting the clip already on layer 0 returns early, so repeated calls do not
            // restart it. The duration is also not reapplied.
            if (animator.GetCurrentAnimatorClipInfo(0).Length > 0 &&
                targetClip == animator.GetCurrentAnimatorClipInfo(0)[0].clip)
            {
                return;
            }

            // A duration of -1, the default, is passed through unchanged to the helper.
            EnemyAnimationPlayer.PlayAnimation(animator, targetClip, duration, _currentAnimatorSpeed);
        }

        public float GetAnimationLength(VampireAnimationEnum animationEnum)
        {
            // Unlike PlayAnimation, this does not check for an animator. It returns -1 with an
            // error log for an unmapped enum value.
            if ((int)animationEnum >= _animationClipList.Count)
            {
                Debug.LogError("ENUM NOT FOUND, add enum in VampireAnimationEnum");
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
