/*
 * Pooled resource pickup that adds wood, iron or gold to the in-run counters in ConstantData when
 * collected. Setup stores the type and amount and picks the sprite. OnEnable starts a lifetime
 * timer that removes and releases the item if it is never picked up, and OnDisable cancels it.
 * Following works as in the meal pickup: StartFollowPlayer sets a target, and Update moves toward
 * it with linearly rising speed.
 */
using Assets.Scripts.CollectSystem;
using AudioSystem;
using ItemSystem;
using MenuSystem;
using MenuSystem.BuildingHub;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using Vector2 = UnityEngine.Vector2;

namespace CollectSystem
{
    public class ItemResourceController : PoolableMonoBehaviour, ICollectable
    {
        [SerializeField]
        private SpriteRenderer resourceRootSprite;
        
        private int _resourceAmount;
        private ResourceTypeEnum _resourceType;

        private GameObject _playerGameObject;
        private float _currentSpeed;

        private float _scaleSpeed = 10f;
        
        private int _stayDurationLeanTweenId;
        
        private void OnEnable()
        {
            // The tween id is stored so OnDisable can cancel it when the object returns to the
            // pool early.
            _stayDurationLeanTweenId = LeanTween.delayedCall(Globals.ResourceStayDuration, () => { ItemDropController.instance.RemoveItemFromList(gameObject); Release(); }).id;
        }

        public void Setup(ResourceTypeEnum resourceType, int resourceAmount)
        {
            UIController.instance.ShowTutorial(TutorialEnum.Resource, false);
            _resourceType = resourceType;
            _resourceAmount = resourceAmount;
            resourceRootSprite.sprite = SpriteManager.Instance.GetResourceSprite(resourceType);
        }

        public void CollectItem(PlayerStatusController playerStatusController)
        {
            UIController.instance.CloseTutorial(TutorialEnum.Resource);
            // A type outside these three adds nothing, but the item is still removed and released.
            switch (_resourceType)
            {
                case ResourceTypeEnum.Wood:
                    // Amounts of zero or less count as 1. Example: amount 0 adds 1; amount 5 adds
                    // 5.
                    ConstantData.ResourceInGameWood += _resourceAmount <= 0 ? 1 : _resourceAmount;
                    AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerPickupWood, ConstantData.player.transform);
                    break;
                case ResourceTypeEnum.Iron:
                    ConstantData.ResourceInGameIron += _resourceAmount <= 0 ? 1 : _resourceAmount;
                    AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerPickupIron, ConstantData.player.transform);
                    break;
                case ResourceTypeEnum.Gold:
                    ConstantData.ResourceInGameGold += _resourceAmount <= 0 ? 1 : _resourceAmount;
                    AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerPickupCoin, ConstantData.player.transform);
                    break;
            }
            // Refreshes the resource display after the counter changes.
            UIController.instance.UpdateResource();
            ItemDropController.instance.RemoveItemFromList(gameObject);

            Release();
        }

        public void StartFollowPlayer()
        {
            // Repeat calls keep the current target and speed.
            if (_playerGameObject != null) return;
            _playerGameObject = ConstantData.player;
            
        }
        
        private void StopFollowPlayer()
        {
            _playerGameObject = null;
            _currentSpeed = 0f;
        }

        
        private void Update()
        {
            if (_playerGameObject == null || !gameObject.activeSelf) return;
            
            transform.position = Vector2.MoveTowards(transform.position, _playerGameObject.transform.position, _currentSpeed * Time.deltaTime);
            // Acceleration is linear in unscaled frames' deltas of scaled time, so following halts
            // while Time.timeScale is 0.
            _currentSpeed += Time.deltaTime * _scaleSpeed;
        }
        
        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_stayDurationLeanTweenId);
            StopFollowPlayer();
        }
        
        public Vector3 GetPosition()
        {
            return transform.position;
        }
    }
}
