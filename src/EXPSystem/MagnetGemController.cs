/*
 * Pooled magnet pickup that moves toward the player like an experience gem, accelerating each
 * frame once StartFollowPlayer binds the player. On collection it gives no stats: it removes
 * itself from the drop list, returns to the pool and then calls PullAllGems on the drop
 * controller.
 */
using Assets.Scripts.CollectSystem;
using Assets.Scripts.EXPSystem;
using CollectSystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EXPSystem
{
    public class MagnetGemController : PoolableMonoBehaviour, ICollectable
    {
        private GameObject _playerGameObject;
        private float _currentSpeed;
        private float _scaleSpeed = 10f;

        public void CollectItem(PlayerStatusController playerStatusController)
        {
            ItemDropController.instance.RemoveItemFromList(gameObject);
            Release();
            // This runs after Release, so the magnet is already out of the drop list when the pull
            // happens.
            ItemDropController.instance.PullAllGems();
        }

        public void StartFollowPlayer()
        {
            if (_playerGameObject != null) return;
            _playerGameObject = ConstantData.player;
        }

        private void Update()
        {
            if (_playerGameObject == null || !gameObject.activeSelf) return;
            transform.position = Vector2.MoveTowards(transform.position, _playerGameObject.transform.position,
                _currentSpeed * Time.deltaTime);
            _currentSpeed += Time.deltaTime * _scaleSpeed;
        }

        private void StopFollowPlayer()
        {
            _playerGameObject = null;
            _currentSpeed = 0;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        private void OnDisable()
        {
            // Resets the target and speed so a reused magnet starts still.
            StopFollowPlayer();
        }
    }
}
