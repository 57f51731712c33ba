/*
 * Plays the Puppeteer boss body animations and runs a companion dark orb animator alongside them.
 * Awake fills a clip list in a fixed order. PlayAnimation and GetAnimationLength both index that
 * list by casting a PuppeteerAnimationEnum value to int, so the enum order must match the order of
 * the Add calls. UpdateAnimationSpeed stores a speed ratio that every later PlayAnimation call
 * passes to EnemyAnimationPlayer. OnEnable starts the idle clip and OnDisable turns the animator
 * off, running the EnemySpriteController setup and reset steps around them.
 */
using UnityEngine;
using EnemySystem.Default;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerAnimationController : EnemySpriteController
    {
        [Header("Animation")]
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip idleAnimation;
        [SerializeField] private AnimationClip deadAnimation;
        
        [SerializeField] private AnimationClip stageLiner;
        
        [SerializeField] private AnimationClip teleport;
        [SerializeField] private AnimationClip teleportReverse;
        [SerializeField] private AnimationClip teleportShootStart;
        [SerializeField] private AnimationClip teleportShootStartReverse;
        [SerializeField] private AnimationClip teleportShootTp;
        [SerializeField] private AnimationClip teleportShootTpReverse;
        
        [SerializeField] private AnimationClip summonPuppet;
        
        [SerializeField] private AnimationClip dollRushStart;
        [SerializeField] private AnimationClip dollRushAction;
        
        /// <summary>
        /// A separate animator that is shown only during the four teleport-shoot animations. Its
        /// clips are not in _animationClipList; the switch in PlayAnimation picks them.
        /// </summary>
        [SerializeField] private Animator darkOrbAnimator;
        [SerializeField] private AnimationClip darkOrbTeleportShootStart;
        [SerializeField] private AnimationClip darkOrbTeleportShootStartReverse;
        [SerializeField] private AnimationClip darkOrbTeleportShootTp;
        [SerializeField] private AnimationClip darkOrbTeleportShootTpReverse;
        
        /// <summary>
        /// A clip's position in this list is the int value of its matching PuppeteerAnimationEnum
        /// member.
        /// </summary>
        private List<AnimationClip> _animationClipList = new List<AnimationClip>();
        /// <summary>
        /// Stays 0 until UpdateAnimationSpeed first runs.
        /// </summary>
        private float _currentAnimatorSpeed;
        
        private void Awake()
        {
            // Unity calls Awake before OnEnable, so this list is filled before OnEnable asks for
            // Idle.
            _animationClipList.Add(idleAnimation);
            _animationClipList.Add(deadAnimation);
            _animationClipList.Add(stageLiner);
            _animationClipList.Add(teleport);
            _animationClipList.Add(teleportReverse);
            _animationClipList.Add(teleportShootStart);
            _animationClipList.Add(teleportShootStartReverse);
            _animationClipList.Add(teleportShootTp);
            _animationClipList.Add(teleportShootTpReverse);
            _animationClipList.Add(summonPuppet);
            _animationClipList.Add(dollRushStart);
            _animationClipList.Add(dollRushAction);
            OnAwakeSetup();
        }

        private void OnEnable()
        {
            OnEnableSetup();
            // Without an animator, OnEnableSetup has still run, but the idle clip is not started.
            if (animator == null)
            {
                return;
            }
            SetActiveAnimation(true);
            PlayAnimation(PuppeteerAnimationEnum.Idle);
        }
        
        #region ANIMATION
        public void UpdateAnimationSpeed(float currentMoveSpeed, float baseMoveSpeed)
        {
            if (animator == null)
            {
                return;
            }
            // Ratio of current to base speed: a current speed of 3 with a base of 4 gives 0.75.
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

        public void PlayAnimation(PuppeteerAnimationEnum animationEnum)
        {
            if (animator == null)
            {
                return;
            }
            
            // Enum values past the end of the list are ignored.
            if ((int)animationEnum >= _animationClipList.Count)
            {
                return;
            }
            var newClip = _animationClipList[(int)animationEnum];

            // Skips the call when layer 0 is already playing this clip, so calling every frame
            // does not restart it. In that case the dark orb is also left as it is.
            if (animator.GetCurrentAnimatorClipInfo(0).Length != 0 && newClip == animator.GetCurrentAnimatorClipInfo(0)[0].clip)
            {
                return;
            }
            EnemyAnimationPlayer.PlayAnimation(animator, newClip, 0f, _currentAnimatorSpeed);
            
            AnimationClip darkOrbAnimation = null;
            // The four teleport-shoot members each map to a dark orb clip played at the same
            // speed. Any other member hides the orb and returns.
            switch (animationEnum)
            {
                case PuppeteerAnimationEnum.TeleportShootStart:
                    darkOrbAnimation = darkOrbTeleportShootStart;
                    break;
                case PuppeteerAnimationEnum.TeleportShootStartReverse:
                    darkOrbAnimation = darkOrbTeleportShootStartReverse;
                    break;
                case PuppeteerAnimationEnum.TeleportShootTp:
                    darkOrbAnimation = darkOrbTeleportShootTp;
                    break;
                case PuppeteerAnimationEnum.TeleportShootTpReverse:
                    darkOrbAnimation = darkOrbTeleportShootTpReverse;
                    break;
                default:
                    darkOrbAnimator.gameObject.SetActive(false);
                    return;
            }

            darkOrbAnimator.gameObject.SetActive(true);
            EnemyAnimationPlayer.PlayAnimation(darkOrbAnimator, darkOrbAnimation, 0f, _currentAnimatorSpeed);
        }
        
        public float GetAnimationLength(PuppeteerAnimationEnum animationEnum)
        {
            if ((int)animationEnum >= _animationClipList.Count)
            {
                Debug.LogError("ENUM NOT FOUND, add enum in PuppeteerAnimationEnum");
                // Callers get -1 instead of a length for an enum value outside the list.
                return -1;
            }
            
            return _animationClipList[(int)animationEnum].length;
        }
        #endregion

        private void OnDisable()
        {
            ResetVariable();
            // The animator is switched off after the base reset, so a pooled object starts with it
            // disabled until OnEnable turns it back on.
            SetActiveAnimation(false);
        }
    }
}
