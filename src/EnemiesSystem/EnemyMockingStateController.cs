/*
 * Central controller of a pooled, data-driven enemy. The factory calls FactorySetup with an enemy
 * type, which loads that type's data asset and applies its animator, sprite, foot and shadow
 * transforms and both capsule colliders. It then sets up the attack, status, sprite and move
 * components and enters Move; the other components read the current state each frame to decide
 * whether to act. Entering Dead unlocks the bestiary entry, drops loot, updates kill counts and
 * returns the object to the pool, optionally spawning a parasite enemy. OnDisable clears the drop
 * settings and falls back to Idle.
 */
using AudioSystem;
using Assets.Scripts.CollectSystem;
using AchievementSystem;
using CameraSystem;
using CollectSystem;
using CombatSystem;
using DataManagerSystem;
using EXPSystem;
using FactorySystem;
using ItemSystem;
using ItemSystem.CorruptionSystem;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using EnemySystem.Default;

namespace EnemiesSystem
{
    public class EnemyMockingStateController : PoolableMonoBehaviour, IFactorySetup, Boss.IAttackController
    {
        /// <summary>
        /// When set, death also spawns the parasiteEnemy type at this position.
        /// </summary>
        [SerializeField]
        private bool isRequireSpawnParasite;
        [SerializeField]
        private EnemyEntityEnum parasiteEnemy;
        [SerializeField]
        private GameObject spriteGameObject;
        [SerializeField]
        private GameObject footGameObject;
        [SerializeField]
        private GameObject shadowGameObject;
        private EnemyMockingStatusController _statusController;
        private EnemyMockingMoveBehavior _moveBehavior;
        private EnemyMockingAttackController _attackController;
        private EnemyAnimationController _animationController;
        private EnemySpriteController _spriteController;
        private Animator _animator;
        private EnemyExplosionBehavior _explosionBehavior;
        
        private EnemyMockingState _currentState;

        private int _delayMoveLeanTweenId;

        /// <summary>
        /// Drop settings are copied from the data asset in FactorySetup and reset to defaults on
        /// disable.
        /// </summary>
        private ExpSize _expSizeDrop;
        private MealSize _mealSizeDrop;
        private float _mealDropChance;
        private ResourceDropAttribute[] _resourceDrop;
        
        private bool _isOnlyDropHealing;
        private EnemyDataScriptableObject _enemyDataScriptableObject;
        
        private EnemyEntityEnum _enemyEntityEnum;
        
        //Sprites
        private Transform spriteTransform;
        private Transform footTransform;
        private Transform shadowTransform;
        
        //Colliders
        private CapsuleCollider2D mainCollider;
        private CapsuleCollider2D footCollider;
        
        private GameObject _currentEnemyPrefab;

        /// <summary>
        /// Only component lookups and transform caching happen here. All per-type configuration
        /// waits for FactorySetup, because a pooled object can become a different enemy type each
        /// time it is set up.
        /// </summary>
        private void Awake()
        {
            _statusController = GetComponent<EnemyMockingStatusController>();
            _moveBehavior = GetComponent<EnemyMockingMoveBehavior>();
            _attackController = GetComponent<EnemyMockingAttackController>();
            _animationController = GetComponent<EnemyAnimationController>();
            _spriteController = GetComponent<EnemySpriteController>();
            _animator = GetComponent<Animator>();
            _explosionBehavior = GetComponent<EnemyExplosionBehavior>();

            spriteTransform = spriteGameObject.transform;
            footTransform = footGameObject.transform;
            shadowTransform = shadowGameObject.transform;

            mainCollider = GetComponent<CapsuleCollider2D>();
            footCollider = footGameObject.GetComponent<CapsuleCollider2D>();
        }

        public void FactorySetup(EnemyEntityEnum enemyEntityEnum)
        {
            _enemyEntityEnum = enemyEntityEnum;
            // The data asset must be loaded before the component setups below, because the attack
            // controller pulls its values through GetData.
            _enemyDataScriptableObject = EnemyDataManager.Instance.GetEnemyData(_enemyEntityEnum);

            _animator.runtimeAnimatorController = _enemyDataScriptableObject.animator;
        
            //Set Sprite Data
            spriteTransform.localPosition = _enemyDataScriptableObject.spritePosition;
            spriteTransform.localScale = _enemyDataScriptableObject.spriteScale;

            footTransform.localPosition = _enemyDataScriptableObject.footPosition;
            footTransform.localScale = _enemyDataScriptableObject.footScale;
        
            shadowTransform.localPosition = _enemyDataScriptableObject.shadowPosition;
            shadowTransform.localScale = _enemyDataScriptableObject.shadowScale;
        
            //Set Collider Data
            mainCollider.isTrigger = _enemyDataScriptableObject.mainColliderIsTrigger;
            mainCollider.offset = _enemyDataScriptableObject.mainColliderOffset;
            mainCollider.size = _enemyDataScriptableObject.mainColliderSize;
            mainCollider.direction = _enemyDataScriptableObject.mainColliderDirection;
        
            footCollider.isTrigger = _enemyDataScriptableObject.footColliderIsTrigger;
            footCollider.offset = _enemyDataScriptableObject.footColliderOffset;
            footCollider.size = _enemyDataScriptableObject.footColliderSize;
            footCollider.direction = _enemyDataScriptableObject.footColliderDirection;

            // Order matters here: attack Setup passes range data to the move behaviour, and
            // ForceMove, run by EnterState(Move), uses that data to pick a target.
            _attackController.Setup(this, _statusController, _attackController, _moveBehavior, _spriteController);
            _statusController.Setup(this, _attackController, _moveBehavior, _animationController);
            _spriteController.SetSprite(_enemyDataScriptableObject.defaultSprite);
            _moveBehavior.Setup(this);
            
            _expSizeDrop = _enemyDataScriptableObject.expSizeDrop;
            _mealSizeDrop = _enemyDataScriptableObject.mealSizeDrop;
            _mealDropChance = _enemyDataScriptableObject.mealDropChance;
            _resourceDrop = _enemyDataScriptableObject.resourceDrop;

            EnterState(EnemyMockingState.Move);
        }

        public EnemyDataScriptableObject GetData()
        {
            return _enemyDataScriptableObject;
        }

        public void SetIsOnlyDropHealing(bool isOnlyDropHealing)
        {
            _isOnlyDropHealing = isOnlyDropHealing;
        }

        /// <summary>
        /// The state is stored before the entry work runs, so during OnDead GetCurrentState already
        /// reports Dead.
        /// </summary>
        public void EnterState(EnemyMockingState targetState)
        {
            _currentState = targetState;

            switch (_currentState)
            {
                case EnemyMockingState.Idle:
                    break;
                case EnemyMockingState.Move:
                    _moveBehavior.ForceMove();
                    break;
                case EnemyMockingState.Dead:
                    OnDead();
                    break;
            }
        }

        public EnemyMockingState GetCurrentState()
        {
            return _currentState;
        }

        private void OnDead()
        {
            // The enemy type's enum value indexes the bestiary unlock array, so that array needs
            // an entry for every type.
            ConstantData.IsUnlockBestiaryEntries[(int)_enemyEntityEnum] = true;
            DropItem();
            HandleRelease();
        }

        private void DropItem()
        {
            // Enemies flagged to drop only healing skip experience, the magnet gem, materials and
            // the chest check, but still roll for a meal.
            if (!_isOnlyDropHealing)
            {
                ItemDropController.instance.DropExp(_expSizeDrop, gameObject);
                ItemDropController.instance.DropMagnetGem(gameObject);
                ItemDropController.instance.SpawnMaterial(_resourceDrop, gameObject);
                ItemDropController.instance.CheckSpawnChest();
            }
            
            // The drop sound plays only when SpawnMeal reports that a meal was spawned.
            if (ItemDropController.instance.SpawnMeal(_mealSizeDrop, _mealDropChance, gameObject))
            {
                SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesDropHealth, gameObject.transform);
            }
        }
        
        private void HandleRelease()
        {
            SingletonMonoBehaviour<MaterialManager>.Instance.SpawnParticleEffect(ParticleEnum.Dust, transform.position);
            
            // Kill counting happens only here, so the explosion path, which releases the enemy
            // directly, is not counted.
            PlayerDataManager.Instance.AddKillCount();

            ConstantData.EnemiesKillCount++;
            AchievementHelper.CheckKillCount();
            
            FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);
            
            // Cancels any pending explosion, returns its indicator and clears its data before the
            // enemy goes back to the pool.
            _explosionBehavior.OnDisabled();
            Release();

            // The parasite is spawned at this object's position, read after Release.
            if (isRequireSpawnParasite)
            {
                FactoryController.instance.InstantiateRefEnemy(parasiteEnemy.ToString(), gameObject.transform.position);
            }
        }

        public Vector2 GetCenterPosition()
        {
            // Falls back to the root position when no sprite object is assigned; otherwise the
            // sprite's position serves as the enemy's centre.
            if (spriteGameObject == null)
            {
                return transform.position;
            }

            return spriteTransform.transform.position;
        }

        public void SetNextAttack()
        {
        }

        private void ResetVariable()
        {
            _isOnlyDropHealing = false;
            _expSizeDrop = ExpSize.VerySmall;
            _mealSizeDrop = MealSize.Small;
            _mealDropChance = 0;
            _resourceDrop = null;
        }

        /// <summary>
        /// Falling back to Idle means a reused object does not act as moving until FactorySetup
        /// enters Move again.
        /// </summary>
        private void OnDisable()
        {
            ResetVariable();
            LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);
            _currentState = EnemyMockingState.Idle;
        }
    }
}
