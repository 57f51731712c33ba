/*
 * Wires up the boss's sibling controllers the first time the pooled object is enabled, and drives
 * its high-level states. FactorySetup, called when the factory spawns the boss, builds the arena
 * and after a short delay switches to Alert and warps the boss into it. Entering Dead stops
 * attacks and movement. Two timed callbacks then drop rewards and clear the arena, and hand the
 * boss back to the pool once the death animation has played. OnDisable cancels these pending
 * callbacks and resets the state to Idle for the next use.
 */
using AudioSystem;
using FactorySystem;
using ItemSystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine.AI;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerStateController : PoolableMonoBehaviour, IFactorySetup
    {
        private PuppeteerStatusController _statusController;
        private PuppeteerMoveController _moveController;
        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        private PuppeteerArenaController _arenaController;

        private BossState _currentState;

        private int _delayMoveLeanTweenId;
        private int _delayClearArena;
        private int _delayRelease;
        private NavMeshAgent _navMeshAgent;
        private void OnEnable()
        {
            // Wiring runs only on the first enable; later pooled reuses keep the same references.
            if (_statusController != null)
            {
                return;
            }
            
            _statusController = GetComponent<PuppeteerStatusController>();
            _moveController = GetComponent<PuppeteerMoveController>();
            _attackController = GetComponent<PuppeteerAttackController>();
            _animationController = GetComponent<PuppeteerAnimationController>();
            _arenaController = GetComponent<PuppeteerArenaController>();
            _navMeshAgent = GetComponent<NavMeshAgent>();
            
            // The status, move and attack controllers receive their references here, before
            // FactorySetup uses them.
            _statusController.Setup(this, _moveController, _attackController, _animationController);
            _moveController.Setup(_attackController,_animationController);
            _attackController.Setup(_moveController,_animationController,_arenaController);
        }

        public void FactorySetup(EnemyEntityEnum enemyEntityEnum)
        {
            _arenaController.SpawnArena();
            
            // Entering Alert and warping run 0.1 s after SpawnArena rather than in the same call.
            _delayMoveLeanTweenId = LeanTween.delayedCall(0.1f, () =>
            {
                _animationController.SetEnableFlip(false);
                
                EnterState(BossState.Alert);
                ChangePosition();
            }).id;
        }
        
        private void ChangePosition()
        {
            // Passes -1 instead of a slot index, unlike the teleport attack, which passes the
            // arena's current index.
            var newPosition = _arenaController.GetRandomPositionInCurrentArena(-1);
            _navMeshAgent.Warp(newPosition);
        }

        public void EnterState(BossState targetState)
        {
            _currentState = targetState;

            // States without a case only update _currentState.
            switch (_currentState)
            {
                case BossState.Idle:
                {
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();

                    break;
                }

                case BossState.Alert:
                {
                    _attackController.PrepareExecute();
                    
                    break;
                }

                case BossState.Dead:
                {
                    // Attack and movement are stopped before the death sequence, so no attack
                    // keeps running during the animation.
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();
                    
                    OnDead();
                    break;
                }
            }
        }

        private void OnDead()
        {
            _animationController.PlayAnimation(PuppeteerAnimationEnum.Dead);
            _animationController.SetEnableFlip(false);

            // Kill and bestiary counters are updated immediately on death, before any delayed
            // callback.
            ConstantData.IsUnlockBestiaryEntries[24] = true;
            ConstantData.EnemiesKillCount++;
            ConstantData.KillBossCount++;
            AchievementSystem.AchievementHelper.CheckKillCount();
            
            SingletonMonoBehaviour<AudioController>.Instance.FadeOut(0.8888889f);
            
            // After 0.88 s: drops exp and a magnet gem at the boss, removes it from the factory's
            // enemy list, clears the arena, and marks the boss as no longer alive.
            _delayClearArena = LeanTween.delayedCall(0.88f, () =>
            {
                Assets.Scripts.CollectSystem.ItemDropController.instance.DropExp(_statusController.GetDropExpSize(), gameObject);
                Assets.Scripts.CollectSystem.ItemDropController.instance.DropMagnetGem(gameObject);
                FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);
                FactoryController.instance.ClearArena();
                PlayerDataManager.Instance.AddKillCount();
                ConstantData.IsBossAlive = false;
            }).id;
            
            // Release back to the pool waits for the full length of the Dead animation.
            _delayRelease = LeanTween.delayedCall(_animationController.GetAnimationLength(PuppeteerAnimationEnum.Dead), () =>
            {
                FactoryController.instance.OnBossDead();
                Release();
            }).id;
        }

        private void OnDisable()
        {
            // Cancelling here stops callbacks from a previous life firing after the boss is
            // released or reused.
            LeanTweenHelper.CheckAndCancelLeanTween(_delayClearArena);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayRelease);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);

            _currentState = BossState.Idle;
        }
    }
}
