/*
 * Runs the Puppeteer boss attacks: a contact melee hit checked every frame, and a cycle of special
 * attacks read from attackPattern. Setup must run first. It takes the five attack components from
 * this GameObject, stores them in a list in a fixed order, and passes each one this controller
 * plus the animation and arena controllers. Each attackPattern entry is cast to int to index that
 * list, so the PuppeteerAttackEnum order must match the order of the Add calls. PrepareExecute and
 * SetNextAttack only raise a flag; the next Update then executes the current attack once.
 */
using System.Collections.Generic;
using UnityEngine;
using CombatSystem;
using PlayerSystem;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerAttackController : MonoBehaviour, IAttackController
    {
        /// <summary>
        /// The order of the special attacks. SetNextAttack wraps back to the first entry after the
        /// last.
        /// </summary>
        [SerializeField] private PuppeteerAttackEnum[] attackPattern;
        private PuppeteerStagePlayAttack _stagePlayAttack;
        private PuppeteerStageLinerAttack _stageLinerAttack;
        private PuppeteerPuppetSpawnAttack _puppetSpawnAttack;
        private PuppeteerControlShotAttack _controlShotAttack;
        private PuppeteerDollRushAttack _dollRushAttack;
        
        private PuppeteerMoveController _moveController;
        private PuppeteerAnimationController _animationController;
        private PuppeteerArenaController _arenaController;
        
        private List<IAttackBehavior> _attackBehaviorList = new List<IAttackBehavior>();
        
        private IAttackBehavior _currentAttackBehavior;

        private int _currentAttackIndex;
        /// <summary>
        /// Set by PrepareExecute and cleared by ExecuteAttack, so each request runs exactly one
        /// attack.
        /// </summary>
        private bool _isExecutable;
        
        /// <summary>
        /// Distance from centerPos within which the player takes melee damage.
        /// </summary>
        [SerializeField] private float baseMoveMeleeRange;
        [SerializeField] private float meleeDamage;
        [SerializeField] private float meleeCooldown;
        [SerializeField] private GameObject centerPos;

        /// <summary>
        /// Kept so that OnDisable can cancel a pending cooldown end.
        /// </summary>
        private int _cooldownAttackLeanTweenId;
        private bool _isAttackCooldown;
        
        public void Setup(
            PuppeteerMoveController moveController,
            PuppeteerAnimationController animationController,
            PuppeteerArenaController arenaController
        )
        {
            _moveController = moveController;
            _animationController = animationController;
            _arenaController = arenaController;
            
            _stagePlayAttack = GetComponent<PuppeteerStagePlayAttack>();
            _stageLinerAttack = GetComponent<PuppeteerStageLinerAttack>();
            _puppetSpawnAttack = GetComponent<PuppeteerPuppetSpawnAttack>();
            _controlShotAttack = GetComponent<PuppeteerControlShotAttack>();
            _dollRushAttack = GetComponent<PuppeteerDollRushAttack>();
            
            // The order of these Add calls fixes which index each attackPattern value selects.
            _attackBehaviorList.Add(_stagePlayAttack);
            _attackBehaviorList.Add(_stageLinerAttack);
            _attackBehaviorList.Add(_puppetSpawnAttack);
            _attackBehaviorList.Add(_controlShotAttack);
            _attackBehaviorList.Add(_dollRushAttack);
            
            _currentAttackIndex = 0;
            _isExecutable = false;
            
            _stagePlayAttack.Setup(this, _animationController, _arenaController);
            _stageLinerAttack.Setup(this, _animationController, _arenaController);
            _puppetSpawnAttack.Setup(this, _animationController, _arenaController);
            _controlShotAttack.Setup(this, _animationController, _arenaController);
            _dollRushAttack.Setup(this, _animationController, _arenaController);
        }

        void Update()
        {
            // The melee check runs even while a special attack is pending or running.
            if (!_isAttackCooldown)
            {
                Attack();
            }
            
            if (!_isExecutable)
            {
                return;
            }
            
            ExecuteAttack();
        }
        
        public void Attack()
        {
            if (IsInMeleeAttackRange() && !_isAttackCooldown)
            {
                _isAttackCooldown = true;
                _isAttackCooldown = true;

                var playerGameObject = ConstantData.player;
                var actor = playerGameObject.GetComponent<IActor>();

                // Melee damage grows by the BossDamage corruption percentage: 10 damage with 25
                // gives 10 * 1.25 = 12.5. The null-conditional skips the damage if the player has
                // no IActor.
                actor?.ReceiveDamage(
                    meleeDamage *
                    (1f + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage)
                        .GetCurrentCorruptionValue() / 100f));
                
                var playerMoveBehavior = playerGameObject.GetComponent<PlayerMoveBehavior>();
                if (playerMoveBehavior != null)
                {
                    // Pushes the player away from the boss center.
                    playerMoveBehavior.HandleBounce(centerPos.transform.position, 1f);
                }
                
                // The melee can hit again only after meleeCooldown seconds.
                _cooldownAttackLeanTweenId = LeanTween.delayedCall(meleeCooldown, () => {
                        _isAttackCooldown = false;
                    }
                ).id;
            }
        }
        
        private bool IsInMeleeAttackRange()
        {
            // Distance is measured in 2D, and the range check is inclusive.
            var isInMeleeAttackRange = Vector2.Distance(centerPos.transform.position, CombatHelper.GetPlayerPositionVector2()) <= baseMoveMeleeRange;
            return isInMeleeAttackRange;
        }

        public void PrepareExecute()
        {
            _isExecutable = true;
        }

        private void ExecuteAttack()
        {
            // The flag is cleared first, so even an empty pattern uses up the request.
            _isExecutable = false;
            if (attackPattern.Length == 0)
            {
                return;
            }
            
            _currentAttackBehavior = _attackBehaviorList[(int)attackPattern[_currentAttackIndex]];
            _currentAttackBehavior.Execute();
        }
        
        public void SetNextAttack()
        {
            // With 3 entries, index 2 becomes 3 and wraps to 0.
            _currentAttackIndex += 1;
            if (_currentAttackIndex >= attackPattern.Length)
            {
                _currentAttackIndex = 0;
            }
            PrepareExecute();
        }

        public bool GetIsAttacking()
        {
            // True if any of the five behaviours reports that it is attacking.
            var isAttacking = false;
            foreach(var attackBehavior in _attackBehaviorList)
            {
                if (attackBehavior.GetIsAttacking())
                {
                    isAttacking = true;
                }
            }
            return isAttacking;
        }

        public void UseStagePlay()
        {
            // Runs the stage play attack's special execution outside the attackPattern cycle.
            _stagePlayAttack.SpecialExecute();
        }
        
        public float GetStagePlayDuration()
        {
            return _stagePlayAttack.GetStagePlayDuration();
        }
        
        public void StopExecute()
        {
            // This is null before the first attack has run, in which case nothing is stopped.
            _currentAttackBehavior?.StopExecute();
        }

        public Vector2 GetCenterPosition()
        {
            return centerPos.transform.position;
        }
        
        #region SCENE_MANAGEMENT

        private void OnDisable()
        {
            // Cancels any pending cooldown end and resets the cycle, so a reused boss starts again
            // from the first attack.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownAttackLeanTweenId);
            _isAttackCooldown = false;
            _currentAttackIndex = 0;
            _isExecutable = false;
        }
        
        #endregion
    }
}
