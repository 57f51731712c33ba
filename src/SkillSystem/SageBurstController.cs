/*
 * Repeatedly drops damage areas at random spots around the player. Each round spawns
 * Globals.BurstSageAmount pooled attacks, plays a sound and schedules the next round after
 * Globals.BurstSageDelayBetweenAttack. This continues until ResetVariable cancels the pending
 * call. Hits reported by the areas deal the flat Globals.BurstSageDamage to targets that can take
 * damage.
 */
using UnityEngine;
using CombatSystem;
using Utilities;

namespace SkillSystem
{
    public class SageBurstController : MonoBehaviour, IBulletOwner
    {
        [SerializeField]
        private GameObject attackPrefab;
        [SerializeField]
        private Vector2 size;

        private int _cooldownLeanTweenId;
        
        public void ExecuteSkill()
        {
            HandleSkill();
        }

        private void HandleSkill()
        {
            var randomPositions = CombatHelper.GetRandomPositionAroundPlayer(Globals.BurstSageAmount, Globals.BurstSageMinDistance, Globals.BurstSageMaxDistance);

            foreach (var randomPosition in randomPositions)
            {
                var newAttack = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, randomPosition);
                // Scales the pooled object's current scale by size on each axis, so a scale of (1,
                // 1) with size (2, 0.5) becomes (2, 0.5). DamageEffectController restores its
                // captured scale on disable.
                newAttack.transform.localScale = new Vector3(newAttack.transform.localScale.x * size.x, newAttack.transform.localScale.y * size.y, newAttack.transform.localScale.z);
                
                var damageEffectController = newAttack.GetComponent<DamageEffectController>();

                // An attack without a DamageEffectController ends the round early, which skips the
                // sound and the next scheduled round.
                if (damageEffectController == null)
                {
                    return;
                }

                damageEffectController.Setup(this);
            }
            
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerMagic, ConstantData.player.transform);
            // Rescheduling itself keeps the rounds going; only the latest call's id is kept for
            // cancelling.
            _cooldownLeanTweenId = LeanTween.delayedCall(Globals.BurstSageDelayBetweenAttack, HandleSkill).id;
        }

        private void StopAttack()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            var enemyScript = targetGameObject.GetComponent<IActor>();

            if (enemyScript.CanTakeDamage() == false)
            {
                return;
            }
            
            enemyScript.ReceiveDamage(Globals.BurstSageDamage);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            
        }

        public void ResetVariable()
        {
            StopAttack();
        }
    }
}
