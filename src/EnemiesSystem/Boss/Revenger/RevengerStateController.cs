/*
 * Wires the Revenger boss components together and drives its state changes and death. The first
 * OnEnable gathers the status, move, attack and animation controllers and calls their Setup
 * methods; later enables from the pool skip that step. FactorySetup starts the fight by entering
 * Alert after a short delay. EnterState turns each state into calls on the attack, move and
 * animation controllers. Death runs timed steps for rewards, arena clearing, music and the return
 * to the pool, and OnDisable cancels any of them still pending.
 */
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Revenger
{
    public class RevengerStateController : PoolableMonoBehaviour, IFactorySetup
    {
        private RevengerStatusController _statusController;
        private RevengerMoveController _moveController;
        private RevengerAttackController _attackController;
        private RevengerAnimationController _animationController;

        private BossState _currentState;

        private int _delayMoveLeanTweenId;
        private int _delayClearArena;
        private int _delayRelease;

        private void OnEnable()
        {
            // Components are looked up and wired only once per instance; a pooled object that is
            // enabled again keeps its links.
            if (_statusController != null)
            {
                return;
            }
            
            _statusController = GetComponent<RevengerStatusController>();
            _moveController = GetComponent<RevengerMoveController>();
            _attackController = GetComponent<RevengerAttackController>();
            _animationController = GetComponent<RevengerAnimationController>();
            
            // Status Setup comes last because it resets the stats, which pushes a move speed to
            // the move and animation controllers.
            _attackController.Setup(_statusController, _moveController, _animationController);
            _moveController.Setup(_attackController, _animationController);
            _statusController.Setup(this, _moveController, _attackController, _animationController);
        }
        
        public void FactorySetup(ItemSystem.EnemyEntityEnum enemyEntityEnum)
        {
            // Entering Alert waits 0.1 seconds. The tween id is kept so OnDisable can cancel it.
            _delayMoveLeanTweenId = LeanTween.delayedCall(0.1f, () =>
            {
                EnterState(BossState.Alert);
            }).id;
        }
        
        public void EnterState(BossState targetState)
        {
            _currentState = targetState;
            switch (_currentState)
            {
                case BossState.Idle:
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();
                    _animationController.SetEnableFlip(true);
                    break;
                case BossState.Alert:
                    // Alert only raises the attack request; the attack controller carries on from
                    // there.
                    _attackController.PrepareExecute();
                    break;
                case BossState.Attack:
                // Attack and Move only record the state.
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
            _animationController.PlayAnimation(RevengerAnimationEnum.Dead);
            _animationController.SetEnableFlip(false);
            
            // Marks the bestiary entry, counts the kill and checks kill-count achievements at the
            // moment of death.
            ConstantData.IsUnlockBestiaryEntries[21] = true;
            ConstantData.EnemiesKillCount += 1;
            ConstantData.KillBossCount += 1;
            AchievementSystem.AchievementHelper.CheckKillCount();
            
            // Fades out the current music, then starts the battle music again on the beats listed
            // in the array.
            SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.FadeOut(0.8888889f);
            SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.NewBeatEvent(() =>
            {
                SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.PlayBgm(Globals.BattleBgmStringKey, true);
            }, new[] { 0, 4, 8, 12 });
            
            // Rewards and arena clearing run after the same delay as the fade. The ExpSize comes
            // from the status controller.
            _delayClearArena = LeanTween.delayedCall(0.8888889f, () =>
            {
                Assets.Scripts.CollectSystem.ItemDropController.instance.DropExp(_statusController.GetDropExpSize(), gameObject);
                Assets.Scripts.CollectSystem.ItemDropController.instance.DropMagnetGem(gameObject);
                FactorySystem.FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);
                FactorySystem.FactoryController.instance.ClearArena();
                PlayerSystem.PlayerDataManager.Instance.AddKillCount();
                ConstantData.IsBossAlive = false;
            }).id;
            
            // The boss returns to the pool only after the dead clip has played.
            _delayRelease = LeanTween.delayedCall(_animationController.GetAnimationLength(RevengerAnimationEnum.Dead), () =>
            {
                FactorySystem.FactoryController.instance.OnBossDead();
                Release();
            }).id;
        }
        
        private void OnDisable()
        {
            // Any callback that has not fired when the object is disabled, including at Release,
            // is cancelled. The clear-arena step therefore runs only if its delay ends before the
            // release delay.
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_delayClearArena);
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_delayRelease);
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);
            
            // Leaving through Idle stops any attack or move still running and turns flipping back
            // on.
            EnterState(BossState.Idle);
        }
    }
}
