/*
 * Attack behaviour that spawns a pooled ground area which slows the player while they stand in it.
 * Execute starts a coroutine that waits, plays the sticky-floor animation and spawns the area 85%
 * of the way through the clip. It then returns to idle after the rest of the clip, waits again and
 * hands control back through SetNextAttack. Hits on and exits from the area are reported to this
 * owner, which sets or restores the player's speed multiplier. A delayed call restores player
 * speed when the area's stay duration ends, and disabling also restores it if that call is still
 * pending.
 */
using System.Collections;
using AudioSystem;
using PlayerSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.MassOfMadness
{
    public class MassOfMadnessStickyFloor : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Charge Attack")]
        [SerializeField] private float slowPercent;

        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private Transform spawnPosition;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;

        /// <summary>
        /// Multiplies the spawned object's x and y scale; z is kept.
        /// </summary>
        [SerializeField] private Vector2 attackScale;

        private MassOfMadnessAnimationController _animationController;
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private bool _isAttacking;

        private int _delayResetSpeedPlayerLeanTweenId;

        /// <summary>
        /// Fraction of the clip length at which the area spawns; the rest of the clip plays before
        /// returning to idle.
        /// </summary>
        private float _animationScale = 0.85f;

        public void Setup(IAttackController attackController, MassOfMadnessAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            // Flipping is turned off during the attack and turned back on in StopExecute.
            _animationController.SetEnableFlip(false);

            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            yield return new WaitForSeconds(delayBeforeAttack);
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.StickyFloor, -1f);

            // Example: with a 2 s clip the area spawns at 1.7 s after the animation starts and
            // idle resumes at 2.0 s.
            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.StickyFloor) * _animationScale);
            SpawnAttack();

            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.StickyFloor) * (1f - _animationScale));
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.Idle, -1f);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            OnFinishAttack();
        }

        public void SpawnAttack()
        {
            var go = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, spawnPosition.position);

            go.transform.localScale = new Vector3(go.transform.localScale.x * attackScale.x,
                go.transform.localScale.y * attackScale.y, go.transform.localScale.z);

            var damageEffectController = go.GetComponent<SkillSystem.DamageEffectController>();
            // This behaviour is passed as owner, so the area's hit and leave callbacks arrive in
            // OnHitTarget and OnTargetLeave.
            damageEffectController.Setup(this, 0, true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessFarts, transform);
            
            // When the area's stay time ends, player speed is reset to normal in case the player
            // was still inside; this is skipped if there is no player.
            _delayResetSpeedPlayerLeanTweenId = LeanTween.delayedCall(damageEffectController.GetStayDuration(), () =>
            {
                if (!CombatSystem.CombatHelper.GetIsHavePlayer()) return;
                
                PlayerDataManager.Instance.SetSpeedValue(1f);
            }).id;
        }

        private void OnFinishAttack()
        {
            // StopExecute runs first so _isAttacking is already false when the next attack is
            // chosen.
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            // The null check allows StopExecute when no sequence is running, such as from
            // OnDisable or after the coroutine finished.
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            _animationController.SetEnableFlip(true);
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Only objects tagged with the player entity name are affected.
            if (!targetGameObject.CompareTag(CombatSystem.EntityType.Player.ToString()))
                return;

            // The player speed value is a multiplier where 1 is normal speed.
            PlayerDataManager.Instance.SetSpeedValue(1f - (slowPercent / 100f));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            if (!targetGameObject.CompareTag(CombatSystem.EntityType.Player.ToString()))
                return;
            
            PlayerDataManager.Instance.SetSpeedValue(1f);
        }

        private void OnDisable()
        {
            if (_attackController != null)
            {
                StopExecute();
            }

            // If the reset timer is still pending, player speed is restored here, because
            // cancelling the timer below would otherwise leave the player slowed.
            if (LeanTween.descr(_delayResetSpeedPlayerLeanTweenId) != null && CombatSystem.CombatHelper.GetIsHavePlayer())
            {
                PlayerDataManager.Instance.SetSpeedValue(1f);
            }

            LeanTweenHelper.CheckAndCancelLeanTween(_delayResetSpeedPlayerLeanTweenId);
        }
    }
}
