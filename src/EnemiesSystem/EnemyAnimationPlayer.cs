/*
 * Plays a clip from its first frame, optionally stretching it so one pass lasts the given
 * duration.
 */
using UnityEngine;

namespace EnemiesSystem
{
    public static class EnemyAnimationPlayer
    {
        public static void PlayAnimation(Animator animator, AnimationClip animationClip, float duration = 0,
            float currentAnimatorSpeed = 1)
        {
            if (duration <= 0)
            {
                animator.speed = currentAnimatorSpeed;
                animator.Play(animationClip.name, 0, 0);
            }
            else
            {
                // Example: a 2 s clip with duration 1 and speed 1 gives animator speed 2, so one
                // pass takes 1 s.
                animator.speed = animationClip.length / duration * currentAnimatorSpeed;
                animator.Play(animationClip.name, 0, 0);
            }
        }
    }
}
