/*
 * Wires the vampire boss's components together and drives its state. On the first enable it
 * fetches the status, move, attack and animation controllers and calls each Setup. FactorySetup
 * schedules the switch to Alert shortly after spawn. EnterState stops behaviours for Idle,
 * prepares attacks for Alert, and for Dead stops everything and runs OnDead. OnDead records kill
 * statistics, swaps the music, and schedules two delayed calls: one that drops rewards and clears
 * the arena, and one that releases the object once the death clip has played. OnDisable cancels
 * the pending calls and returns to Idle.
 */
using Assets.Scripts.CollectSystem;
using AchievementSystem;
using AudioSystem;
using FactorySystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireStateController : PoolableMonoBehaviour, IFactorySetup
    {
        private VampireStatusController _statusController;
        private VampireMoveController _moveController;
        private VampireAttackController _attackController;
        private VampireAnimationController _animationController;
        private BossState _currentState;

        /// <summary>
        /// Tween ids kept so OnDisable can cancel calls that are still pending when the object is
        /// disabled.
        /// </summary>
        private int _delayMoveLeanTweenId;
        private int _delayClearArena;
        private int _delayRelease;

        private void OnEnable()
        {
            // Components are looked up and wired only on the first enable; later enables of a
            // pooled instance reuse them.
            if (_statusController != null) return;

            _statusController = GetComponent<VampireStatusController>();
            _moveController = GetComponent<VampireMoveController>();
            _attackController = GetComponent<VampireAttackController>();
            _animationController = GetComponent<VampireAnimationController>();

            _statusController.Setup(this, _moveController, _attackController, _animationController);
            _moveController.Setup(_attackController, _animationController);
            _attackController.Setup(_statusController, _moveController, _animationController);
        }

        public void FactorySetup(ItemSystem.EnemyEntityEnum enemyEntityEnum)
        {
            // The short delay defers Alert until after spawning. The id is kept so a release
            // within that window cancels it.
            _delayMoveLeanTweenId = LeanTween.delayedCall(0.1f, () => EnterState(BossState.Alert)).id;
        }

        public void EnterState(BossState targetState)
        {
            _currentState = targetState;

            // Any other state is only recorded, with no further action.
            switch (_currentState)
            {
                case BossState.Idle:
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();

                    _animationController.SetEnableFlip(true);
                    break;
                case BossState.Alert:
                    _attackController.PrepareExecute();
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
            _animationController.PlayAnimation(VampireAnimationEnum.Dead);

            _animationController.SetEnableFlip(false);

            ConstantData.IsUnlockBestiaryEntries[(int)ItemSystem.EnemyEntityEnum.VampireBoss] = true;
            ConstantData.EnemiesKillCount++;
            ConstantData.KillBossCount++;
            AchievementHelper.CheckKillCount();

            AudioController.Instance.FadeOut(0.8888889f);
            AudioController.Instance.NewBeatEvent(() =>
            {
                AudioController.Instance.PlayBgm(Globals.BattleBgmStringKey, true);
            }, 0, 4, 8, 12);

            // After 0.88 s, rewards drop at the boss, the boss leaves the factory's enemy list,
            // the arena is cleared, the kill is counted and the boss is flagged as no longer
            // alive.
            _delayClearArena = LeanTween.delayedCall(0.88f, () =>
            {
                ItemDropController.instance.DropExp(_statusController.GetDropExpSize(), gameObject);
                ItemDropController.instance.DropMagnetGem(gameObject);
                FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);
                FactoryController.instance.ClearArena();
                PlayerDataManager.Instance.AddKillCount();
                ConstantData.IsBossAlive = false;
            }).id;

            // Release waits for the full death clip, so the dead animation finishes before the
            // object is returned.
            _delayRelease = LeanTween.delayedCall(_animationController.GetAnimationLength(VampireAnimationEnum.Dead), () =>
            {
                FactoryController.instance.OnBossDead();
                Release();
            }).id;
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_delayClearArena);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayRelease);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);

            // Entering Idle stops any attack and movement still running on this instance.
            EnterState(BossState.Idle);
        }
    }
}
