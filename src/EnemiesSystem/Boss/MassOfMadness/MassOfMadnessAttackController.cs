/*
 * Runs the boss's attacks. Each frame it deals contact melee damage with a knock-back when the
 * player is close and no cooldown is running, and it starts the next special attack from a
 * serialized, looping pattern when one is requested. Setup must be called first: it takes the five
 * attack components from the same GameObject, stores them in a fixed order and gives each of them
 * this controller and the animation controller. A behaviour finishes by calling SetNextAttack,
 * which advances the pattern and flags the next Update to run it. SlashDash uses SetNotAttack to
 * pause contact damage during its dash.
 */
using System.Collections.Generic;
using CombatSystem;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.MassOfMadness {
    public class MassOfMadnessAttackController : MonoBehaviour, IAttackController {
        /// <summary>
        /// Each entry's integer value is an index into _attackBehaviorList, so the Add order in
        /// Setup decides which behaviour an entry runs.
        /// </summary>
        [SerializeField] private MassOfMadnessAttackEnum[] attackPattern;
        
        private MassOfMadnessSlashDash _slashDash;
        private MassOfMadnessStickyFloor _stickyFloor;
        private MassOfMadnessTentaclePillar _tentaclePillar;
        private MassOfMadnessTheChaosGround _chaosGround;
        private MassOfMadnessTentacleTrap _tentacleTrap;
        private MassOfMadnessStatusController _statusController;
        private MassOfMadnessAnimationController _animationController;
        
        // ============================ ATTACK ================================
        private IAttackBehavior _currentAttackBehavior;
        private int _currentAttackIndex;
        /// <summary>
        /// Set by PrepareExecute and cleared by ExecuteAttack, so each request starts one attack on
        /// the following Update.
        /// </summary>
        private bool _isExecutable;
        
        // ============================ MELEE ATTACK ================================
        private List<IAttackBehavior> _attackBehaviorList = new List<IAttackBehavior>();
        /// <summary>
        /// Kept so OnDisable can cancel a pending cooldown reset.
        /// </summary>
        private int _cooldownAttackLeanTweenId;
        private bool _isAttackCooldown;
        
        [SerializeField] private float baseMoveMeleeRange;
        [SerializeField] private float meleeDamage;
        [SerializeField] private float meleeCooldown;
        [SerializeField] private GameObject centerPos;
        /// <summary>
        /// While true, Attack returns before checking range or cooldown.
        /// </summary>
        private bool _isNotAttack;

        public void Setup(MassOfMadnessStatusController statusController, MassOfMadnessMoveController moveController, MassOfMadnessAnimationController animationController) {
            _statusController = statusController;
            _animationController = animationController;
            _slashDash = GetComponent<MassOfMadnessSlashDash>();
            _stickyFloor = GetComponent<MassOfMadnessStickyFloor>();
            _tentaclePillar = GetComponent<MassOfMadnessTentaclePillar>();
            _chaosGround = GetComponent<MassOfMadnessTheChaosGround>();
            _tentacleTrap = GetComponent<MassOfMadnessTentacleTrap>();
            
            // This order fixes the index each attackPattern value resolves to: 0 slash dash, 1
            // sticky floor, 2 tentacle pillar, 3 chaos ground, 4 tentacle trap.
            _attackBehaviorList.Add(_slashDash);
            _attackBehaviorList.Add(_stickyFloor);
            _attackBehaviorList.Add(_tentaclePillar);
            _attackBehaviorList.Add(_chaosGround);
            _attackBehaviorList.Add(_tentacleTrap);
            
            _currentAttackIndex = 0;
            _isExecutable = false;
            
            _slashDash.Setup(_statusController, this, _animationController);
            _stickyFloor.Setup(this, _animationController);
            _tentaclePillar.Setup(this, _animationController);
            _chaosGround.Setup(this, _animationController);
            _tentacleTrap.Setup(this, _animationController);
        }

        /// <summary>
        /// The melee contact check runs before the pattern step, so both can happen in the same
        /// frame.
        /// </summary>
        private void Update() {
            if (!_isAttackCooldown) {
                Attack();
            }
            
            if (!_isExecutable) {
                return;
            }
            
            ExecuteAttack();
        }
        
        public void Attack() {
            if (_isNotAttack) {
                return;
            }
            
            if (IsInMeleeAttackRange() && !_isAttackCooldown) {
                _isAttackCooldown = true;
                GameObject player = ConstantData.player;
                IActor playerActor = player.GetComponent<IActor>();
                if (playerActor != null) {
                    // Damage is meleeDamage multiplied by one plus the BossDamage corruption value
                    // divided by 100.
                    playerActor.ReceiveDamage(meleeDamage * (1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100));
                }
                PlayerSystem.PlayerMoveBehavior playerMoveBehavior = player.GetComponent<PlayerSystem.PlayerMoveBehavior>();
                if (playerMoveBehavior != null) {
                    playerMoveBehavior.HandleBounce(centerPos.transform.position);
                }
                // The cooldown holds until LeanTween fires after meleeCooldown seconds.
                _cooldownAttackLeanTweenId = LeanTween.delayedCall(meleeCooldown, () => {
                    _isAttackCooldown = false;
                }).id;
            }
        }

        public void SetNotAttack(bool isNotAttack) {
            _isNotAttack = isNotAttack;
        }

        private bool IsInMeleeAttackRange() {
            return Vector2.Distance(centerPos.transform.position, CombatHelper.GetPlayerPositionVector2()) <= baseMoveMeleeRange;
        }

        public void PrepareExecute() {
            _isExecutable = true;
        }

        private void ExecuteAttack() {
            _isExecutable = false;
            
            // An empty pattern consumes the request and starts nothing.
            if (attackPattern.Length == 0) {
                return;
            }
            _currentAttackBehavior = _attackBehaviorList[(int)attackPattern[_currentAttackIndex]];
            _currentAttackBehavior.Execute();
        }
        
        /// <summary>
        /// Example: with a pattern of length 3, index 2 steps to 3, wraps to 0, and the first entry
        /// runs on the next Update.
        /// </summary>
        public void SetNextAttack() {
            _currentAttackIndex++;
            
            if (_currentAttackIndex >= attackPattern.Length) {
                _currentAttackIndex = 0;
            }

            PrepareExecute();
        }

        /// <summary>
        /// True if any registered behaviour reports attacking, not only the current one.
        /// </summary>
        public bool GetIsAttacking() {
            bool isAttacking = false;
            
            foreach (IAttackBehavior attackBehavior in _attackBehaviorList) {
                if (attackBehavior.GetIsAttacking()) {
                    isAttacking = true;
                }
            }

            return isAttacking;
        }
        /// <summary>
        /// Only the last started behaviour is stopped; before any attack has started this does
        /// nothing.
        /// </summary>
        public void StopExecute() {
            _currentAttackBehavior?.StopExecute();
        }

        public Vector2 GetCenterPosition() {
            return centerPos.transform.position;
        }

        /// <summary>
        /// Cancels the cooldown tween and resets the pattern, so re-enabling starts from the first
        /// entry with contact damage available.
        /// </summary>
        private void OnDisable() {
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownAttackLeanTweenId);
            _isAttackCooldown = false;
            
            _currentAttackIndex = 0;

            _isExecutable = false;
        }
    }
}
