/*
 * Performs a single slash toward the player. The coroutine records the direction to the player,
 * waits delayBeforeAttack, and spawns a pooled slash at the spawn point rotated along that
 * direction. The slash gets this component as owner, so hits reach OnHitTarget. After
 * delayAfterMoveSetComplete, StopExecute unlocks facing and the attack controller picks the next
 * attack.
 */
using CombatSystem;
using DataManagerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class WideSlashAttackBehavior : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [SerializeField] private float damage;
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private Transform spawnPosition;

        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;

        private VampireAnimationController _animationController;
        private IAttackController _attackController;

        private Coroutine _attackingSequence;
        private bool _isAttacking;

        public void Setup(IAttackController attackController, VampireAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _animationController.SetEnableFlip(false);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private System.Collections.IEnumerator StartAttackingSequence()
        {
            // The direction is captured before the wait, so the slash aims where the player stood
            // when the attack began, not where they stand when it lands.
            Vector2 targetDirection = ConstantData.player.transform.position - transform.position;

            float prepareDuration = delayBeforeAttack;
            yield return new WaitForSeconds(prepareDuration);

            // Atan2 gives 0° along +x, and adding 90° aligns the prefab with that direction. A
            // player directly to the right yields 90°.
            float angle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg + 90f;
            Quaternion targetRotation = Quaternion.AngleAxis(angle, transform.forward);

            GameObject attack = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, spawnPosition.position);
            attack.transform.rotation = targetRotation;

            DamageEffectController effect = attack.GetComponent<DamageEffectController>();
            // Hits are reported back only when the prefab carries a DamageEffectController.
            if (effect != null) effect.Setup(this);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            if (_attackingSequence is not null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            _isAttacking = false;
            _animationController.SetEnableFlip(true);
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Damages any IActor hit, scaled by the boss-damage corruption percentage, without
            // checking CanTakeDamage.
            targetGameObject.GetComponent<IActor>()?.ReceiveDamage(damage * (1f + ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        private void OnDisable()
        {
            StopExecute();
        }
    }
}
