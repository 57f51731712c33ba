/*
 * Coordinates the Queen boss's life cycle as a pooled object: it wires its sibling controllers
 * together, runs the dig-up entrance and switches among boss states. The first OnEnable gathers
 * the colliders, turns them off and connects the status, move, attack and animation controllers.
 * The factory then calls FactorySetup, which places the Queen and turns on colliders and attacks
 * once the dig-up clip ends. Death runs rewards, arena clearing and release on timed LeanTween
 * calls, and OnDisable cancels any pending ones.
 */
using Assets.Scripts.CollectSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;

namespace EnemiesSystem.Boss.TheQueen
{
    [RequireComponent(typeof(TheQueenStatusController))]
    [RequireComponent(typeof(TheQueenMoveController))]
    [RequireComponent(typeof(TheQueenAttackController))]
    [RequireComponent(typeof(TheQueenAnimationController))]
    public class TheQueenStateController : PoolableMonoBehaviour, IFactorySetup
    {
        private TheQueenStatusController _statusController;
        private TheQueenMoveController _moveController;
        private TheQueenAttackController _attackController;
        private TheQueenAnimationController _animationController;

        private BossState _currentState;

        /// <summary>
        /// Holds whichever dig-up delayed call is pending: the outer call first, then the nested
        /// one that replaces it. This lets OnDisable cancel either.
        /// </summary>
        private int _delayMoveLeanTweenId;
        private int _delayClearArena;
        private int _delayRelease;

        private Collider2D[] _collider2DList;

        private void OnEnable()
        {
            // Wiring runs only on the first enable. Later enables of a pooled instance reuse the
            // existing references.
            if (_statusController != null) return;

            _collider2DList = GetComponentsInChildren<Collider2D>();
            // Colliders stay off during the dig-up so the Queen cannot be hit or touched before
            // she is fully out.
            SetActiveCollider(false);

            _statusController = GetComponent<TheQueenStatusController>();
            _moveController = GetComponent<TheQueenMoveController>();
            _attackController = GetComponent<TheQueenAttackController>();
            _animationController = GetComponent<TheQueenAnimationController>();

            // The attack and move controllers are wired before the status controller, because
            // status Setup resets stats and pushes move speed into both of them right away.
            _attackController.Setup(this, _statusController, _moveController, _animationController);
            _moveController.Setup(_attackController, _animationController);
            _statusController.Setup(this, _moveController, _attackController, _animationController);
        }

        public void FactorySetup(ItemSystem.EnemyEntityEnum enemyEntityEnum)
        {
            _animationController.PlayAnimation(TheQueenAnimationEnum.DigUp, -1f);
            
            //Start Move after digging stuff
            float delay = 0.1f;
            // After 0.1 seconds the Queen is warped into the arena. The rest of the dig-up length
            // follows, so a 1.5 second clip turns colliders and attacks on at 1.5 seconds in
            // total.
            _delayMoveLeanTweenId = LeanTween.delayedCall(delay, ()=>
            {
                _moveController.StartMoveBehaviour();
                
                //Setup Collider and Behavior after dig animation
                _delayMoveLeanTweenId = LeanTween.delayedCall(_animationController
                                                              .GetAnimationLength(TheQueenAnimationEnum.DigUp) - delay, () =>
                {
                    SetActiveCollider(true);
                    EnterState(BossState.Alert);
                }).id;
            }).id;
        }

        private void SetActiveCollider(bool isActive)
        {
            foreach (var collider2D in _collider2DList)
                collider2D.enabled = isActive;
        }

        public void EnterState(BossState targetState)
        {
            // Attack and Move only record the state here, while Idle and Dead also stop the
            // running attack and move.
            _currentState = targetState;
            switch (_currentState)
            {
                case BossState.Idle:
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();
                    break;
                case BossState.Alert:
                    // Alert only arms the attack controller; the first attack starts from there.
                    _attackController.PrepareExecute();
                    break;
                case BossState.Dead:
                    _attackController.StopExecute();
                    _moveController.StopExecuteMove();
                    OnDead();
                    break;
                case BossState.Attack:
                case BossState.Move:
                default:
                    break;
            }
        }

        public BossState GetCurrentState()
        {
            return _currentState;
        }

        private void OnDead()
        {
            _animationController.PlayAnimation(TheQueenAnimationEnum.Death, -1f);
            _animationController.SetEnableFlip(false);

            Utilities.ConstantData.IsUnlockBestiaryEntries[43] = true;

            Utilities.ConstantData.EnemiesKillCount++;
            Utilities.ConstantData.KillBossCount++;
            AchievementSystem.AchievementHelper.CheckKillCount();

            AudioSystem.AudioController.Instance.FadeOut(0.8888889f);
            AudioSystem.AudioController.Instance.NewBeatEvent(() =>
            {
                AudioSystem.AudioController.Instance.PlayBgm(Utilities.Globals.BattleBgmStringKey,true);
            }, new[]{0, 4, 8, 12});

            // Rewards and the arena clearing come after a short fixed delay, while the object
            // itself stays until the full death clip has played.
            _delayClearArena = LeanTween.delayedCall(0.88f, () =>
            {
                ItemDropController.instance.DropExp(_statusController.GetDropExpSize(), gameObject);
                ItemDropController.instance.DropMagnetGem(gameObject);
                FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);
                FactoryController.instance.ClearArena();
                PlayerSystem.PlayerDataManager.Instance.AddKillCount();
                // Marks the boss as gone when the arena is cleared, not when the object is
                // released.
                Utilities.ConstantData.IsBossAlive = false;
            }).id;

            // Releases the object only after the death clip has finished, so the animation is not
            // cut short.
            _delayRelease = LeanTween.delayedCall(
                _animationController.GetAnimationLength(TheQueenAnimationEnum.Death), () =>
            {
                FactoryController.instance.OnBossDead();
                Release();
            }).id;
        }

        private void OnDisable()
        {
            // Cancels pending death and entrance calls, so a disabled or reused instance never
            // runs callbacks from an earlier life.
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_delayClearArena);
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_delayRelease);
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);
            // Idle stops any running attack or move before the object goes back to the pool.
            EnterState(BossState.Idle);
            SetActiveCollider(false);
        }
    }
}
