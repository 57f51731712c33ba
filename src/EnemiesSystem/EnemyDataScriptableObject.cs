/*
 * Asset holding per-enemy settings edited in the inspector: base stats, movement and running
 * options, drops, attack and explosion values, animator and sprite layout, the shape of both
 * capsule colliders, and bestiary text. It has no logic of its own; other code reads its public
 * fields. The Header and Space attributes only group the fields in the inspector.
 */
using CollectSystem;
using EntitySystem;
using EXPSystem;
using ItemSystem;
using MenuSystem.Bestiary.Enemy;
using UnityEngine;
using Utilities;

namespace EnemiesSystem
{
    /// <summary>
    /// CreateAssetMenu adds this asset type to the editor's Create menu, and order sets its
    /// position in that menu.
    /// </summary>
    [CreateAssetMenu(fileName = "EnemyData", menuName = "ScriptableObjects/EnemyDataScriptableObject ", order = 69)]
    public class EnemyDataScriptableObject : ScriptableObject
    {
        //CommonReferences
        [Header("Common")] public EnemyMoveBehaviorEnum moveBehaviorType;
        /// <summary>
        /// Health, move speed and damage for this enemy type.
        /// </summary>
        public EnemyStatStruct baseStat;
        public float runningSpeedSwitchRate;
        /// <summary>
        /// This header sits on runningSpeedMultiplier, so runningSpeedSwitchRate is shown under
        /// Common in the inspector.
        /// </summary>
        [Header("For running behavior")] public float runningSpeedMultiplier = 1;
        [Space] public float tenacityValue;
        public ExpSize expSizeDrop;
        public MealSize mealSizeDrop;
        public float mealDropChance;
        /// <summary>
        /// Resource drops, one entry per kind of resource this enemy can drop.
        /// </summary>
        public ResourceDropAttribute[] resourceDrop;
        
        [Header("Enemy type")] public NormalEnemyType normalEnemyType;

        [Space] [Header("Attack")] public GameObject bulletPrefab;
        public float baseDelayAttack;
        public bool haveRangeAttack;
        public float baseMoveRangeRange;
        public float baseRangeAttackRange;
        
        [Space] [Header("Special")]
        public GameObject indicatorPrefabs;

        /// <summary>
        /// Explosion settings are read together: prefab, charge time before it goes off, size and
        /// damage.
        /// </summary>
        public GameObject explosionPrefab;
        public float explosionChargeTime;
        public float explosionSize;
        public float explosionDamage;
        
        [Space] [Header("Animation")] public RuntimeAnimatorController animator;
        public Sprite defaultSprite;
        /// <summary>
        /// Offset and scale applied to the animated sprite, defaulting to no offset and unit scale.
        /// </summary>
        public Vector2 animationPosition = new Vector2(0, 0);
        public float animationSpriteScaling = 1f;

        [Space] [Header("Collider And Transform")]
        public Transform spriteTransform;

        public Transform footTransform;
        public Transform shadowTransform;
        public CapsuleCollider2D mainCollider;
        public CapsuleCollider2D footCollider;
        public Vector3 spritePosition;
        public Vector3 spriteScale;
        public Vector3 footPosition;
        public Vector3 footScale;
        public Vector3 shadowPosition;
        public Vector3 shadowScale;
        /// <summary>
        /// Each collider's trigger flag, offset, size and capsule direction are stored separately
        /// so they can be applied to a collider instance.
        /// </summary>
        public bool mainColliderIsTrigger;
        public Vector2 mainColliderOffset;
        public Vector2 mainColliderSize;
        public CapsuleDirection2D mainColliderDirection;
        public bool footColliderIsTrigger;
        public Vector2 footColliderOffset;
        public Vector2 footColliderSize;
        public CapsuleDirection2D footColliderDirection;

        //For Bestiary
        [Header("Bestiary")] 
        public RuntimeAnimatorController enemyAnimatorBestiary;
        public Sprite enemyButtonSprite;
        public string enemyName;
        public EnemyEntityEnum enemyEntityEnum;
        public EnemyHealthType enemyHealthType;
        /// <summary>
        /// TextArea gives multi-line editing in the inspector. The location description has no
        /// TextArea, so it is edited on a single line.
        /// </summary>
        [TextArea] public string enemyAttackDescription;
        public string enemyLocationFoundDescription;
        [TextArea] public string enemySummaryDescription;
    }
}
