/*
 * Runs the boss's life cycle as a small state machine. On its first enable it wires the status,
 * move, attack and animation components to each other. After a factory spawn it switches to Alert
 * after a short delay, which lets the attack controller prepare. The status controller calls
 * EnterState(Dead) when health reaches zero. That stops attacks and movement and starts a timed
 * death sequence: rewards and arena clearing first, then a factory notification and the return to
 * the pool. Disabling cancels every pending delayed call and drops the boss back to Idle.
 */
using AchievementSystem;
using Assets.Scripts.CollectSystem;
using AudioSystem;
using EXPSystem;
using FactorySystem;
using ItemSystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.MassOfMadness
{
    [RequireComponent(typeof(MassOfMadnessStatusController), typeof(MassOfMadnessMoveController), typeof(MassOfMadnessAttackController))]
    [RequireComponent(typeof(MassOfMadnessAnimationController))]
    public class MassOfMadnessStateController : PoolableMonoBehaviour, IFactorySetup
    {
        /// <summary>
        /// Sibling components are fetched once and reused across pooled lives; RequireComponent
        /// guarantees they exist.
        /// </summary>
        private MassOfMadnessStatusController _statusController;
        private MassOfMadnessMoveController _moveController;
        private MassOfMadnessAttackController _attackController;
        private MassOfMadnessAnimationController _animationController;

        private BossState _currentState;

        /// <summary>
        /// LeanTween ids are kept so OnDisable can cancel any delayed call that has not fired yet.
        /// </summary>
        private int _delayMoveLeanTweenId;
        private int _delayClearArena;
        private int _delayRelease;

        private void OnEnable()
        {
            // OnEnable runs again each time the pooled object is reused, so a cached status
            // controller means the wiring is already done and Setup is not repeated.
            if (_statusController != null)
            {
                return;
            }

            _statusController = GetComponent<MassOfMadnessStatusController>();
            _moveController = GetComponent<MassOfMadnessMoveController>();
            _attackController = GetComponent<MassOfMadnessAttackController>();
            _animationController = GetComponent<MassOfMadnessAnimationController>();

            _attackController.Setup(_statusController, _moveController, _animationController);
            _moveController.Setup(_attackController, _animationController);

            // The status controller is set up last because its Setup immediately resets stats and
            // pushes move speed into the move and animation controllers, which are already wired
            // by then.
            _statusController.Setup(this, _moveController, _attackController, _animationController);
        }

        public void FactorySetup(EnemyEntityEnum enemyEntityEnum)
        {
            // The id is stored so that releasing the boss within the 0.1 s window cancels the
            // switch to Alert.
            _delayMoveLeanTweenId = LeanTween.delayedCall(0.1f, () =>
            {
                EnterState(BossState.Alert);
            }).id;
        }

        /// <summary>
        /// The new state is recorded before its entry action runs; Attack and Move only record the
        /// state.
        /// </summary>
        public void EnterState(BossState targetState)
        {
            _currentState = targetState;

            switch (_currentState)
            {
                // Idle stops attacking and movement and is also the state forced by OnDisable.
                case BossState.Idle:
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();
                    break;
                case BossState.Alert:
                    _attackController.PrepareExecute();
                    break;
                case BossState.Attack:
                case BossState.Move:
                    break;
                case BossState.Dead:
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();
                    OnDead();
                    break;
            }
        }

        private void OnDead()
        {
            _animationController.SetEnableFlip(false);
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.Dead, -1f);

            // The bestiary flag is indexed by the enum value cast to int.
            ConstantData.IsUnlockBestiaryEntries[(int)EnemyEntityEnum.MassOfMadnessBoss] = true;
            ConstantData.EnemiesKillCount++;
            ConstantData.KillBossCount++;

            AchievementHelper.CheckKillCount();

            // The music fade of about 0.89 s roughly matches the 0.88 s delay before rewards drop
            // and the arena clears.
            AudioController.Instance.FadeOut(0.8888889f);

            // After 0.88 s this drops experience of the configured size and a magnet gem at the
            // boss, takes the boss off the factory's enemy list, clears the arena, counts the kill
            // and clears the boss-alive flag.
            _delayClearArena = LeanTween.delayedCall(0.88f, () =>
            {
                ItemDropController.instance.DropExp(_statusController.GetDropExpSize(), gameObject);
                ItemDropController.instance.DropMagnetGem(gameObject);

                FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);
                FactoryController.instance.ClearArena();

                PlayerDataManager.Instance.AddKillCount();

                ConstantData.IsBossAlive = false;
            }).id;

            // Both delays start at the same moment, so release waits for the full death animation
            // while rewards drop partway through it.
            _delayRelease = LeanTween.delayedCall(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.Dead), () =>
            {
                FactoryController.instance.OnBossDead();
                Release();
            }).id;
        }

        /// <summary>
        /// Pending timers are cancelled first so none can fire on a disabled pooled object, then
        /// Idle stops attack and movement.
        /// </summary>
        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_delayClearArena);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayRelease);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);

            EnterState(BossState.Idle);
        }
    }
}
