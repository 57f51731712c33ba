/*
 * Charge-and-slash attack. After the start animation it records the player's position and turns
 * off the NavMeshAgent. Update then slerps the boss toward that spot until it is within
 * stopDistance. Navigation is restored, a slash indicator is aimed at the player's current
 * position for part of the end animation, and then a pooled damaging slash is spawned. After the
 * rest of the animation and a final delay, control returns to the attack controller through
 * SetNextAttack. _isCharging is shared between the coroutine and Update, and StopExecute or
 * OnDisable undo a charge that is cut short. Setup must run before Execute.
 */
using System.Collections;
using AudioSystem;
using CombatSystem;
using UnityEngine;
using UnityEngine.AI;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using SkillSystem;
using QFSW.MOP2;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireBloodFrenzyAttack : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Charge Attack")]
        [SerializeField]
        private float damage;
        [SerializeField]
        private float delayBeforeCharge;
        [SerializeField]
        private float stopDistance;
        [SerializeField]
        private float delayBeforeSlash;
        [SerializeField]
        private float delayAfterMoveSetComplete;
        [SerializeField]
        private GameObject slashPrefab;
        [SerializeField]
        private float speed;
        [SerializeField]
        private float rotateSpeed;
        [SerializeField]
        private Vector2 slashScale;
        [SerializeField]
        private float slashDistance;
        [SerializeField]
        private GameObject refPosition;
        
        [Space]
        [Header("Indicator")]
        [SerializeField]
        private GameObject slashIndicator;
        [SerializeField]
        private Vector2 slashIndicatorScale;
        [SerializeField]
        private float slashIndicatorDistance;

        private VampireStatusController _statusController;
        private IAttackController _attackController;
        private VampireAnimationController _animationController;
        private VampireMoveController _moveController;

        private int _attackingLeanTweenId;
        private Coroutine _attackingSequence;
        private bool _isAttacking;
        private bool _isCharging;

        private CombatIndicatorController _currentIndicator;
        private DamageEffectController _currentAttackGameObject;
        
        private GameObject _rotateRef;
        private NavMeshAgent _navMeshAgent;
        private Vector3 _targetPosition;

        /// <summary>
        /// Fraction of the FrenzyEnd animation that passes before the slash appears. With a 1 s
        /// animation, the indicator shows for 0.27 s, the slash spawns, and the remaining 0.73 s is
        /// waited out.
        /// </summary>
        private float _scaleAnimation = 0.27f;

        /// <summary>
        /// Caches the NavMeshAgent that the charge switches off and HandleAfterDash switches back
        /// on.
        /// </summary>
        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();

            _rotateRef = new GameObject();
            _rotateRef.transform.SetParent(transform);
            _rotateRef.transform.localPosition = Vector3.zero;
            _rotateRef.name = "rotateRef";
        }

        public void Setup(VampireStatusController statusController, IAttackController attackController,
            VampireAnimationController animationController, VampireMoveController moveController)
        {
            _statusController = statusController;
            _attackController = attackController;
            _animationController = animationController;
            _moveController = moveController;
        }

        /// <summary>
        /// Raises the flag so GetIsAttacking reports true until StopExecute clears it.
        /// </summary>
        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_attackingLeanTweenId);

            _animationController.SetFlip();
            _animationController.PlayAnimation(VampireAnimationEnum.FrenzyStart);
            
            yield return new WaitForSeconds(_animationController.GetAnimationLength(VampireAnimationEnum.FrenzyStart));
            
            // Captured once: the charge heads for where the player stood at this moment and does
            // not track later movement.
            _targetPosition = CombatHelper.GetPlayerPositionVector3();
            
            // With the agent off, Update can write the transform position directly while
            // _isCharging is set.
            _navMeshAgent.enabled = false;
            
            _isCharging = true;
            
            _animationController.PlayAnimation(VampireAnimationEnum.FrenzyStakeOff);
            
            yield return new WaitForSeconds(_animationController.GetAnimationLength(VampireAnimationEnum.FrenzyStakeOff));

            _animationController.PlayAnimation(VampireAnimationEnum.FrenzyLoop);
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxVampireBossParades, transform);
            
            // The coroutine stays here until the slerp in Update brings the boss within
            // stopDistance of the recorded target.
            yield return new WaitUntil(() => Vector3.Distance(_targetPosition, transform.position) <= stopDistance);
            
            HandleAfterDash();

            // A fresh player position, separate from the charge target, aims both the indicator
            // and the slash.
            Vector3 targetPosition = CombatHelper.GetPlayerPositionVector3();
            Quaternion targetRotation = CombatHelper.GetRotationToTarget(transform.position, targetPosition);

            // True when the boss stands to the right of the player. SpawnSlash keeps a positive x
            // scale in that case and mirrors the slash otherwise.
            bool isFacingRight = (transform.position.x - targetPosition.x > 0);
            // Flipping stays locked while the slash plays so the sprite keeps facing the way it
            // was aimed. StopExecute unlocks it.
            _animationController.SetEnableFlip(false);

            float duration = _animationController.GetAnimationLength(VampireAnimationEnum.FrenzyEnd);
            _animationController.PlayAnimation(VampireAnimationEnum.FrenzyEnd);

            // The indicator lives exactly as long as the wait that follows, and ClearIndicator
            // releases it just before the slash appears.
            SpawnSlashIndicator(targetRotation, duration * _scaleAnimation);
            
            yield return new WaitForSeconds(duration * _scaleAnimation);

            ClearIndicator();
            
            SpawnSlash(isFacingRight, targetRotation);
            
            yield return new WaitForSeconds(duration * (1 - _scaleAnimation));
            
            _animationController.PlayAnimation(VampireAnimationEnum.Idle);
            
            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            
            OnFinishAttack();
        }

        /// <summary>
        /// Undoes the charge: re-enables the agent, stops the Update slerp, reapplies move speed
        /// through the status controller and lets the sprite flip toward the player again.
        /// </summary>
        private void HandleAfterDash()
        {
            _navMeshAgent.enabled = true;
            _isCharging = false;
            _statusController.UpdateMoveSpeed();

            _animationController.SetEnableFlip(true);
            _animationController.SetFlip();
        }

        /// <summary>
        /// Takes a pooled indicator at refPosition, turns it toward the target, pushes it
        /// slashIndicatorDistance along its own rotated up axis, and multiplies its x and y scale
        /// by slashIndicatorScale.
        /// </summary>
        private void SpawnSlashIndicator(Quaternion targetRotation, float duration)
        {
            GameObject slashIndicatorGameObject = MasterObjectPoolerHelper.GetNewObject(slashIndicator.name,
                refPosition.transform.position);

            slashIndicatorGameObject.transform.rotation = targetRotation;
            // Because the rotation is applied first, moving along transform.up in world space
            // places the indicator in front of the boss toward the player.
            slashIndicatorGameObject.transform.Translate(slashIndicatorGameObject.transform.up * slashIndicatorDistance,
                Space.World);
            
            Vector3 slashScale = slashIndicatorGameObject.transform.localScale;
            slashIndicatorGameObject.transform.localScale = new Vector3(slashScale.x * slashIndicatorScale.x,
                slashScale.y * slashIndicatorScale.y, slashScale.z);

            _currentIndicator = slashIndicatorGameObject.GetComponent<CombatIndicatorController>();
            _currentIndicator.SetupIndicator(duration, false);
        }

        private void ClearIndicator()
        {
            if (_currentIndicator == null)
            {
                return;
            }

            _currentIndicator.Release();
            _currentIndicator = null;
        }

        /// <summary>
        /// Uses the same placement as the indicator, plus a sign on x scale. A pooled scale of (1,
        /// 1) with slashScale (2, 1.5), when not facing right, becomes (-2, 1.5).
        /// </summary>
        private void SpawnSlash(bool isFacingRight, Quaternion targetRotation)
        {
            int scaleFlip = -1;

            if (isFacingRight)
            {
                scaleFlip = 1;
            }

            GameObject newAttack =
                MasterObjectPoolerHelper.GetNewObject(slashPrefab.name, refPosition.transform.position);

            newAttack.transform.rotation = targetRotation;
            newAttack.transform.Translate(newAttack.transform.up * slashDistance, Space.World);
            
            Vector3 slashScale = newAttack.transform.localScale;
            newAttack.transform.localScale = new Vector3(slashScale.x * this.slashScale.x * scaleFlip,
                slashScale.y * this.slashScale.y, slashScale.z);

            _currentAttackGameObject = newAttack.GetComponent<DamageEffectController>();
            // Registers this component as the owner, so hits on the slash come back through
            // OnHitTarget.
            _currentAttackGameObject.Setup(this, 0, true);
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxVampireBossShoots, transform);
        }

        private void Update()
        {
            if (!_isCharging)
            {
                return;
            }

            // Slerp with t = speed × deltaTime covers a fixed share of the remaining distance each
            // frame, so the boss slows as it nears the target. For example, speed 5 at 60 fps
            // moves about 8% of the remaining gap per frame.
            transform.position = Vector3.Slerp(transform.position, _targetPosition, speed * Time.deltaTime);
        }

        /// <summary>
        /// Damages the player held in ConstantData, scaled by the BossDamage corruption percentage,
        /// whatever object was passed in.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            ConstantData.player.GetComponent<IActor>().ReceiveDamage(damage * 
                                                                  (1 + (ItemDataManager.Instance.GetCorruptionDetail(
                                                                      CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100)));
        }

        /// <summary>
        /// Leaving the slash has no effect.
        /// </summary>
        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            
        }

        /// <summary>
        /// StopExecute clears the flags before SetNextAttack, because SetNextAttack starts the next
        /// behaviour immediately.
        /// </summary>
        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Can be called at any point in the sequence. If the charge was still underway, it
        /// restores the agent and move speed through HandleAfterDash.
        /// </summary>
        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            LeanTweenHelper.CheckAndCancelLeanTween(_attackingLeanTweenId);

            _isAttacking = false;

            if (_isCharging)
            {
                HandleAfterDash();
            }

            _isCharging = false;

            // Re-enables flipping in case the sequence stopped after it was locked for the slash.
            _animationController.SetEnableFlip(true);
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        private void OnDisable()
        {
            // _attackController is only set by Setup, so this skips StopExecute, which uses the
            // animation controller, on a component that was never set up.
            if (_attackController != null)
            {
                StopExecute();
            }

            // StopExecute does not touch the indicator, so an indicator still showing when the
            // object is disabled is released here.
            if (_currentIndicator != null)
            {
                _currentIndicator.Release();
                _currentIndicator = null;
            }
        }
    }
}
