/*
 * Pooled healing pickup. OnEnable starts a lifetime timer that drops it from ItemDropController's
 * list and releases it if it is never collected. StartFollowPlayer makes Update pull it toward the
 * player, and CollectItem heals and releases it. OnDisable cancels the timer and stops following,
 * so a reused object starts clean.
 */
using Assets.Scripts.CollectSystem;
using AudioSystem;
using MenuSystem;
using ItemSystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace CollectSystem
{
    public class ItemMealController : PoolableMonoBehaviour, ICollectable
    {
        
        [SerializeField]
        private SpriteRenderer mealRootSprite;
        
        [SerializeField]
        private float[] healingAmountList;
        
        private GameObject _playerGameObject;
        private float _healAmount;
        private float _currentSpeed;

        private float _scaleSpeed = 10f;
        
        /// <summary>
        /// Id kept so OnDisable can cancel the timer; otherwise a timer from an earlier use could
        /// release the reused object.
        /// </summary>
        private int _stayDurationLeanTweenId;
        
        private void OnEnable()
        {
            _stayDurationLeanTweenId = LeanTween.delayedCall(Globals.HealingStayDuration, () =>
            {
                ItemDropController.instance.RemoveItemFromList(gameObject);
                Release();
            }).id;
        }

        public void Setup(MealSize mealSize)
        {
            // The tutorial is only shown while the player is below max health.
            if (PlayerDataManager.Instance.GetCurrentHealth() < PlayerDataManager.Instance.GetCurrentMaxHealth())
            {
                UIController.instance.ShowTutorial(TutorialEnum.HealthPack, false);
            }
            
            var mealSizeInt = (int)mealSize;
            mealRootSprite.sprite = SpriteManager.Instance.GetHealingSprite(mealSize);
            // The meal size's enum value indexes healingAmountList. Example: base 20 with a bonus
            // of 0.25 heals 25.
            _healAmount = healingAmountList[mealSizeInt] * (1 + PlayerDataManager.Instance.GetTemporaryBonusStats().healingItemBonusValue);
        }

        public void CollectItem(PlayerStatusController playerStatusController)
        {
            UIController.instance.CloseTutorial(TutorialEnum.HealthPack);
            playerStatusController.HealthRestore(_healAmount);
            ItemDropController.instance.RemoveItemFromList(gameObject);

            Release();
        }
        
        
        public void StartFollowPlayer()
        {
            // Later calls are ignored, so an item already following keeps its accumulated speed.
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
            
            // MoveTowards never overshoots the player's position.
            transform.position = Vector2.MoveTowards(transform.position, _playerGameObject.transform.position, _currentSpeed * Time.deltaTime);
            // Speed starts at 0 and rises by 10 units per second each second, so after 1 second it
            // moves at 10 units per second.
            _currentSpeed += (Time.deltaTime * _scaleSpeed);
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
