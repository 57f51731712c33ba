/*
 * Pooled experience gem. Setup picks a size-specific animation and experience value, and
 * StartFollowPlayer makes the gem home in on the player at a speed that rises every frame. On
 * collection it closes the Exp tutorial, plays a pickup sound, credits the player, leaves the drop
 * list and goes back to the pool. AddAmount merges more experience into this gem and switches it
 * once to a modified animation. OnDisable clears the follow state, so a reused gem starts at rest.
 */
using System;
using Assets.Scripts.CollectSystem;
using Assets.Scripts.EXPSystem;
using CollectSystem;
using MenuSystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EXPSystem
{
    public class EXPGemController : PoolableMonoBehaviour, ICollectable
    {
        [SerializeField] private Animator expAnimator;
        [SerializeField] private ExpAttribute[] expAttributes;
        [SerializeField] private AnimationClip expModifiedAnimationClip;

        /// <summary>
        /// Acceleration: each frame the follow speed grows by this value times deltaTime.
        /// </summary>
        private float _scaleSpeed = 10f;
        private float _expGainAmount;
        private bool _isModified;
        private GameObject _playerGameObject;
        private float _currentSpeed;
        private AutoSortingOrder _autoSortingOrder;

        private void Awake()
        {
            _autoSortingOrder = GetComponent<AutoSortingOrder>();
        }

        public void Setup(ExpSize expSize)
        {
            UIController.instance.ShowTutorial(TutorialEnum.Exp, false);
            var index = (int) expSize;
            // A random normalized start time keeps nearby gems from animating in lockstep.
            expAnimator.Play(expAttributes[index].ExpClip.name, 0, UnityEngine.Random.Range(0f, 1f));

            _expGainAmount = expAttributes[index].ExpAmount;
            // Pooled gems are reused, so the merged flag is cleared on every Setup.
            _isModified = false;
        }

        public void CollectItem(PlayerStatusController playerStatusController)
        {
            UIController.instance.CloseTutorial(TutorialEnum.Exp);
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerGetExp, transform);
            PlayerReceiveExp(playerStatusController);
        }

        public void PlayerReceiveExp(PlayerStatusController playerStatusController)
        {
            playerStatusController.ReceiveEXP(_expGainAmount);
            // The gem leaves the drop list before Release returns it to the pool.
            ItemDropController.instance.RemoveItemFromList(gameObject);
            Release();
        }

        public void StartFollowPlayer()
        {
            // Only the first call binds the player. Later calls change nothing.
            if (_playerGameObject != null) return;
            _playerGameObject = ConstantData.player;
            _autoSortingOrder.SetIsNotUpdating(false);
        }

        private void StopFollowPlayer()
        {
            _playerGameObject = null;
            _currentSpeed = 0;
        }

        private void Update()
        {
            if (_playerGameObject == null || !gameObject.activeSelf) return;
            transform.position = Vector2.MoveTowards(transform.position, _playerGameObject.transform.position,
                _currentSpeed * Time.deltaTime);
            // Speed is raised after the move, so the first step moves zero. At 60 fps the speed
            // reaches about 10 units per second after one second.
            _currentSpeed += Time.deltaTime * _scaleSpeed;
        }

        public void AddAmount(ExpSize expSize)
        {
            var index = (int) expSize;
            _expGainAmount += expAttributes[index].ExpAmount;
            // Only the first merge swaps the animation. Later merges only add value.
            if (_isModified) return;
            OnModified();
        }

        public void OnModified()
        {
            _isModified = true;
            expAnimator.Play(expModifiedAnimationClip.name, 0, UnityEngine.Random.Range(0f, 1f));
        }

        public bool GetIsModified()
        {
            return _isModified;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        private void OnDisable()
        {
            // Clearing the target and speed here means a gem taken from the pool stays put until
            // told to follow.
            StopFollowPlayer();
        }
    }
}
