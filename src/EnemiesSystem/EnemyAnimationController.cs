/*
 * Adds Animator control on top of the enemy sprite base. On enable it runs the base setup, enables
 * the animator and restarts its current state at a random point; on disable it resets the base
 * state and turns the animator off. Playback speed can be tied to move speed, and a missing
 * animator is skipped.
 */
using EnemySystem.Default;
using UnityEngine;
using Utilities;

namespace EnemiesSystem
{
    public class EnemyAnimationController : EnemySpriteController
    {
        [Header("Animation")]
        [SerializeField] private Animator animator;

        private void Awake()
        {
            OnAwakeSetup();
        }

        private void OnEnable()
        {
            OnEnableSetup();
            HandleAnimation();
        }

        private void HandleAnimation()
        {
            if (animator == null) return;
            SetActiveAnimation(true);
            PlayAnimation();
        }

        public void UpdateAnimationSpeed(float moveSpeed)
        {
            if (animator == null) return;
            // Playback scales linearly with move speed, so doubling moveSpeed doubles the
            // animation rate.
            var animatorSpeed = moveSpeed * Globals.EnemyAnimationSpeedPerMoveSpeed;
            animator.speed = animatorSpeed;
        }

        public void SetActiveAnimation(bool isActive)
        {
            if (animator == null) return;
            animator.enabled = isActive;
        }

        private void PlayAnimation()
        {
            var animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // Layer -1 plays the state on the first layer that has it, from a random normalized
            // time.
            animator.Play(animatorStateInfo.fullPathHash, -1, Random.Range(0f, 1f));
        }

        private void OnDisable()
        {
            ResetVariable();
            SetActiveAnimation(false);
        }
    }
}
