/*
 * Runs the boss's life cycle as a pooled object. On first enable it fetches the status, move,
 * attack and animation components and wires them to one another. When the factory spawns it, a
 * short timed call puts it into Alert, which starts the attack cycle. Entering Dead stops attacks
 * and movement and updates kill records and audio. Two timed calls then follow: one drops loot and
 * clears the arena, the other returns the boss to the pool once the death animation has played.
 */
using AchievementSystem;
using AudioSystem;
using FactorySystem;
using ItemSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using Assets.Scripts.CollectSystem;
using DataManagerSystem;
using PlayerSystem;

namespace EnemiesSystem.Boss.Lich
{
    public class LichStateController : PoolableMonoBehaviour, IFactorySetup
    {
        private LichStatusController _statusController;
        private LichMoveController _moveController;
        private LichAttackController _attackController;
        private LichAnimationController _animationController;
        
        private BossState _currentState;
        private int _delayMoveLeanTweenId;
        private int _delayClearArena;
        private int _delayRelease;
        
        void OnEnable()
        {
            // Wiring happens only once per instance; a re-enabled pooled boss keeps its
            // references, and the attack controller's behaviour list is not filled a second time.
            if (_statusController != null)
            {
                return;
            }
            _statusController = GetComponent<LichStatusController>();
            _moveController = GetComponent<LichMoveController>();
            _attackController = GetComponent<LichAttackController>();
            _animationController = GetComponent<LichAnimationController>();
            
            // The move and attack controllers are set up before the status controller, which
            // receives both.
            _moveController.Setup(_attackController, _animationController);
            _attackController.Setup(_statusController, _animationController);
            _statusController.Setup(this, _moveController, _attackController, _animationController);
        }

        public void FactorySetup(EnemyEntityEnum enemyEntityEnum)
        {
            // The 0.1 second delay separates spawning from the first attack; the id lets OnDisable
            // cancel it if the boss is released first.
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
                    // Alert only raises the attack flag; the attack controller picks the first
                    // pattern entry on its next Update.
                    _attackController.PrepareExecute();
                    break;
                case BossState.Attack:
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
            _animationController.PlayAnimation(LichAnimationEnum.Dead, -1f);
            _animationController.SetEnableFlip(false);
            
            ConstantData.IsUnlockBestiaryEntries[22] = true;
            ConstantData.EnemiesKillCount++;
            ConstantData.KillBossCount++;
            AchievementHelper.CheckKillCount();
            AudioController.Instance.FadeOut(0.8888889f);

            // Loot, arena clearing and the kill count run after 0.88 seconds, on a timer separate
            // from the release below.
            _delayClearArena = LeanTween.delayedCall(0.88f, () =>
            {
                ItemDropController.instance.DropExp(_statusController.GetDropExpSize(), gameObject);
                ItemDropController.instance.DropMagnetGem(gameObject);
                FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);
                FactoryController.instance.ClearArena();
                PlayerDataManager.Instance.AddKillCount();
                ConstantData.IsBossAlive = false;
            }).id;
            
            // The release waits for the death animation's length, so the pool does not take the
            // object back mid-animation.
            _delayRelease = LeanTween.delayedCall(_animationController.GetAnimationLength(LichAnimationEnum.Dead), () =>
            {
                FactoryController.instance.OnBossDead();
                Release();
            }).id;
        }
        
        void OnDisable()
        {
            // Cancelling all three timers keeps them from firing against a pooled instance that is
            // later reused.
            LeanTweenHelper.CheckAndCancelLeanTween(_delayClearArena);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayRelease);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);
            // Entering Idle halts any running attack or move.
            EnterState(BossState.Idle);
        }
    }
}
