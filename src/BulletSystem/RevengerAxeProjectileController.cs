/*
 * Enemy bullet that, on each enable, flips its axe sprite and spin direction according to which
 * side of the player it is on.
 */
using CombatSystem;
using UnityEngine;

namespace BulletSystem
{
    public class RevengerAxeProjectileController : EnemyBulletController
    {
        [SerializeField] private SpriteRenderer axeSprite;
        [SerializeField] private AnimationClip rotateAnimation;

        public override void OnEnable()
        {
            base.OnEnable();
            // True when the player is level with or to the right of the axe, which sets the
            // Animator float to -1.
            var isFlipX = CombatHelper.GetPlayerPositionVector2().x >= gameObject.transform.position.x;
            axeSprite.flipX = isFlipX;
            GetComponentInChildren<Animator>().SetFloat(rotateAnimation.name, isFlipX ? -1 : 1);

        }
    }   
}
