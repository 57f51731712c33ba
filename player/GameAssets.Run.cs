/*
 * Builds the prefabs a run needs as host assets: the player, the base enemy, bullets, indicators,
 * pickups, the chest, the arena, effects and the starting weapons. It then builds the master pool
 * prefab, whose ObjectPoolInitializer gets its pools grouped by kind. Weapon and stage prefabs do
 * not go into the initializer directly. Label registers their pools under a name, and the
 * initializer holds only the label reference. The static fields keep the built prefabs so the boss
 * and skill builders can reuse them. Prefab, Effect, Indicator and Trigger are the helpers that
 * every builder in this class goes through.
 */
using System;
using System.Linq;
using Assets.Scripts.EXPSystem;
using Assets.Scripts.PlayerSystem;
using BulletSystem;
using ChestSystem;
using CollectSystem;
using CombatSystem;
using EnemiesSystem;
using EXPSystem;
using FactorySystem;
using MapSystem;
using ObjectPoolerSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using SpawnEventSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using Utilities;
using WeaponSystem;

namespace Player
{
    /// <summary>
    /// The prefabs of a run and the master pool prefab: each pool is named after its template, the name the code
    /// asks MasterObjectPooler for. Starting weapons' pools come by weapon label, each stage's area damage by stage
    /// label (the bosses' pools join the stage labels).
    /// </summary>
    internal static partial class GameAssets
    {
        /// <summary>
        /// These fields are null until RunAssets has run, and the boss and skill builders read them
        /// afterwards.
        /// </summary>
        public static GameObject PlayerPrefab, BaseEnemy, EnemyBullet, Hoard, AreaIndicator, Structure, Tile, Arena,
            ExpGem, MagnetGem, Meal, Resource, Chest, ChestIndicator, SkillEffect, MageBurstEffect, SageBurstEffect;
        public static GameObject[] AreaDamage, Particles, BurstParticles;
        public static GameObject ExplosionIndicator, Explosion;

        /// <summary>The master pool prefab (registered under MasterPoolKey); more pools go into its ObjectPoolInitializer's arrays.</summary>
        public static GameObject MasterPool { get; private set; }

        /// <summary>The starting weapons' prefabs, by SkillTypeEnum value (Bow..Knife).</summary>
        public static GameObject[][] WeaponPrefabs;

        /// <summary>
        /// The cast puts the enum value's name into the label, for example "Weapon" followed by the
        /// name of value 0. An index with no matching value gives its number instead.
        /// </summary>
        public static string WeaponLabel(int weapon) => "Weapon" + (SkillTypeEnum)weapon;
        /// <summary>
        /// Stage labels count from one: StageLabel(0) is "Stage1".
        /// </summary>
        public static string StageLabel(int stage) => "Stage" + (stage + 1);

        static partial void RunAssets()
        {
            // SfxSource gets a PoolableMonoBehaviour here, before its audio pool is created below.
            Make.Add<PoolableMonoBehaviour>(SfxSource);
            // There is one character prefab per PlayerCharacterEnum name, in enum order, and these
            // go both to the player's animation controller and to the player pools.
            GameObject[] characters = Enum.GetNames(typeof(PlayerCharacterEnum))
                .Select(n => Prefab("Character" + n, go => { Make.Add<Animator>(go); Make.Add<PoolableMonoBehaviour>(go); })).ToArray();
            BurstParticles = new[] { "Adventurer", "Hunter", "Knight" }.Select(n => Prefab("Burst" + n, go => Make.Add<PoolableMonoBehaviour>(go))).ToArray();
            PlayerPrefab = Prefab("Player", go => BuildPlayer(go, characters), Globals.PlayerTag);
            BaseEnemy = Prefab("BaseEnemy", BuildEnemy, Globals.EnemyTag);
            EnemyBullet = Prefab("EnemyBullet", go => { Make.Add<EnemyBulletController>(go, ("baseSpeed", 4f)); Trigger(go, 0.2f); }, Globals.BulletTag);
            ExplosionIndicator = Indicator("ExplosionIndicator");
            AreaIndicator = Indicator("AreaIndicator");
            Explosion = Prefab("Explosion", go => { Make.Add<EnemyExplosionObjectController>(go); Trigger(go, 0.5f); });
            Hoard = Prefab("Hoard", go => Make.Add<HoardController>(go));
            // There are three area damage prefabs, AreaDamage1 to AreaDamage3. Index i is
            // registered under StageLabel(i) below, so only three stage labels get one.
            AreaDamage = Enumerable.Range(0, 3).Select(i => Effect("AreaDamage" + (i + 1), 0.3f, 1f, EntityType.Player)).ToArray();
            // Skip(1) drops the first ParticleEnum name, so Particles[0] belongs to the second
            // name. A radius of 0 means these effects get no trigger collider.
            Particles = Enum.GetNames(typeof(ParticleEnum)).Skip(1).Select(n => Effect("Particle" + n, 0f, 0f, EntityType.Enemy)).ToArray();
            Structure = Prefab("Structure", go => { Make.Add<InteractStructureController>(go); Trigger(go, 0.5f); }, Globals.InteractableObjectTag);
            Tile = Prefab("Tile", go => Make.Add<SpriteRenderer>(go).size = new Vector2(8f, 8f), Globals.MapTileTag);
            Arena = Prefab("Arena", go =>
            {
                var box = Make.Add<BoxCollider2D>(go);
                // The outer box is 20 by 16 and the safe zone is 16 by 12. That leaves (20-16)/2 =
                // 2 units on the left and right and (16-12)/2 = 2 on the top and bottom between
                // the two.
                box.size = new Vector2(20f, 16f);
                box.isTrigger = true;
                var safe = Make.Child<BoxCollider2D>(go, "SafeZone");
                safe.size = new Vector2(16f, 12f);
                safe.isTrigger = true;
                // The zone is given 5 damage and a 1 s interval.
                Make.Add<ArenaDamageZoneController>(go, ("baseDamageInterval", 1f), ("baseDamage", 5f), ("BaseCollider", box), ("SafeZoneCollider", safe));
            });
            ExpGem = Prefab("ExpGem", go =>
            {
                // There is one attribute per ExpSize name, worth its index plus one: the first
                // size gives 1, the second 2, and so on. Its clip is named "Exp" plus the size
                // name.
                var attributes = Enum.GetNames(typeof(ExpSize)).Select((n, i) => new ExpAttribute { ExpClip = Clip("Exp" + n), ExpAmount = i + 1 }).ToArray();
                Make.Add<AutoSortingOrder>(go, ("checkPosition", go));
                Make.Add<EXPGemController>(go, ("expAnimator", Make.Add<Animator>(go)), ("expAttributes", attributes));
                Trigger(go, 0.2f);
            }, Globals.CollectableItemTag);
            MagnetGem = Prefab("MagnetGem", go => { Make.Add<MagnetGemController>(go); Trigger(go, 0.2f); }, Globals.CollectableItemTag);
            Meal = Prefab("Meal", go => { Make.Add<ItemMealController>(go, ("healingAmountList", new[] { 10f, 20f, 30f })); Trigger(go, 0.2f); }, Globals.CollectableItemTag);
            Resource = Prefab("Resource", go => { Make.Add<ItemResourceController>(go); Trigger(go, 0.2f); }, Globals.CollectableItemTag);
            Chest = Prefab("Chest", go =>
            {
                // The interactable tag and the 0.5 trigger are on the detector child, not on the
                // chest root.
                var detector = Make.Child<ChestDetector>(go, "ChestDetector");
                detector.gameObject.tag = Globals.InteractableObjectTag;
                Trigger(detector.gameObject, 0.5f);
                Make.Add<ChestController>(go, ("chestDetector", detector));
            });
            ChestIndicator = Indicator("ChestIndicator");
            SkillEffect = Effect("SkillEffect", 0.2f, 1f, EntityType.Enemy);
            // A stay of -1 keeps the burst until it is ended, rather than timing it out.
            MageBurstEffect = Effect("MageBurstEffect", -1f, 0.5f, EntityType.Enemy);
            SageBurstEffect = Effect("SageBurstEffect", 0.2f, 1f, EntityType.Enemy);
            // Index i holds weapon i's prefabs and is registered under WeaponLabel(i). The sword
            // needs three prefabs and every other weapon one.
            WeaponPrefabs = new[]
            {
                new[] { Prefab("Arrow", go => { Make.Add<PlayerBulletController>(go, ("baseSpeed", 10f)); Trigger(go, 0.3f); }) },
                new[]
                {
                    Prefab("SwordAttack", go => Make.Add<SwordMoveController>(go, ("swordPrepareAnimation", Clip("SwordPrepare")))),
                    Prefab("SwordStatic", go => Make.Add<PoolableMonoBehaviour>(go)), Effect("SwordSwing", 0.2f, 1f, EntityType.Enemy)
                },
                new[] { Effect("WandHit", 0.2f, 0.5f, EntityType.Enemy) },
                new[] { Prefab("ShieldBullet", go => { Make.Add<PlayerShieldController>(go, ("baseSpeed", 8f)); Trigger(go, 0.4f); }) },
                new[] { Effect("Knife", -1f, 0.3f, EntityType.Enemy) }
            };

            // Each weapon's prefabs are pooled and registered under its label here. The
            // initializer only receives the label references.
            var weaponLabels = Enumerable.Range(0, WeaponPrefabs.Length).Select(i => Label(WeaponLabel(i), WeaponPrefabs[i])).ToArray();
            // Stage i's label gets AreaDamage[i], and the boss pools are added to these same
            // labels later.
            var stageLabels = Enumerable.Range(0, AreaDamage.Length).Select(i => Label(StageLabel(i), AreaDamage[i])).ToArray();
            // MasterPool is assigned and registered under MasterPoolKey in one step. The skill
            // builder later fetches it by that key to extend its magic pools.
            Host.RegisterAsset(MasterPoolKey, MasterPool = Host.BuildAsset(() =>
            {
                GameObject go = Make.Obj("MasterObjectPool");
                Make.Add<MasterObjectPooler>(go);
                // Each group gets fresh pools of its own, separate from the labelled weapon and
                // stage pools.
                Make.Add<ObjectPoolInitializer>(go,
                    ("weaponLabel", weaponLabels), ("bossLabel", stageLabels),
                    ("playerPools", Pools(characters.Append(PlayerPrefab).ToArray())),
                    ("commonEnemyPools", Pools(BaseEnemy, Hoard)),
                    ("bulletPools", Pools(EnemyBullet, Explosion, MageBurstEffect, SageBurstEffect)),
                    ("magicPools", Pools(SkillEffect)),
                    ("effectPools", Pools(Particles.Concat(BurstParticles).Append(ExplosionIndicator).Append(AreaIndicator).ToArray())),
                    ("objectPools", Pools(Structure, Chest, ChestIndicator)),
                    ("audioPools", Pools(SfxSource)),
                    ("itemDropPools", Pools(ExpGem, MagnetGem, Meal, Resource)));
                return go;
            }));
        }

        /// <summary>
        /// The player has a kinematic body and a 0.4 collider, plus three child trigger areas: pick
        /// 0.6, collect 3 and interact 1. The state controller is added last and given the
        /// interaction controller and the sprite.
        /// </summary>
        private static void BuildPlayer(GameObject go, GameObject[] characters)
        {
            Make.Add<Rigidbody2D>(go).bodyType = RigidbodyType2D.Kinematic;
            Make.Add<CircleCollider2D>(go).radius = 0.4f;
            var sprite = Make.Child<SpriteRenderer>(go, "Sprite");
            var status = Make.Add<PlayerStatusController>(go);
            // The pick controller lives on the PickArea child but is handed the root's status
            // controller.
            Make.Add<PlayerPickItemController>(Area(go, "PickArea", 0.6f), ("statusController", status));
            Make.Add<PlayerICollectableDetectionController>(Area(go, "CollectArea", 3f));
            var interaction = Make.Add<PlayerInteractionController>(Area(go, "InteractArea", 1f));
            Make.Add<PlayerMoveBehavior>(go);
            Make.Add<PlayerInputHandler>(go);
            Make.Add<PlayerAnimationController>(go, ("playerSpriteRenderer", sprite), ("playerPrefabList", characters),
                ("idle", Clips("Idle")), ("walk", Clips("Walk")), ("death", Clips("Death")), ("resurrect", Clips("Resurrect")));
            Make.Add<PlayerAttackController>(go, ("maxDistanceAttack", 8f), ("angleRefGameObject", Make.Obj("AngleRef", go)));
            Make.Add<PlayerStateController>(go, ("playerInteractionController", interaction), ("playerSpriteList", new[] { sprite }));
        }

        private static void BuildEnemy(GameObject go)
        {
            var sprite = Make.Child<SpriteRenderer>(go, "Sprite");
            var foot = Make.Child<CapsuleCollider2D>(go, "Foot");
            Make.Add<CapsuleCollider2D>(go);
            Make.Add<NavMeshAgent>(go);
            var animator = Make.Add<Animator>(go);
            Make.Add<EnemyMockingStatusController>(go);
            Make.Add<EnemyMockingMoveBehavior>(go);
            Make.Add<EnemyMockingAttackController>(go);
            Make.Add<EnemyExplosionBehavior>(go);
            // The enemy has no part renderers, so an empty array is passed rather than leaving the
            // field unset.
            Make.Add<EnemyAnimationController>(go, ("mainSpriteRenderer", sprite), ("partSpriteRenderers", new SpriteRenderer[0]), ("animator", animator));
            Make.Add<EnemyMockingStateController>(go, ("spriteGameObject", sprite.gameObject), ("footGameObject", foot.gameObject),
                ("shadowGameObject", Make.Obj("Shadow", go)));
        }

        /// <summary>A prefab asset: built, tagged, and (with fill) its unset engine-typed fields given blank placeholders.</summary>
        private static GameObject Prefab(string name, Action<GameObject> build, string tag = null, bool fill = true) => Host.BuildAsset(() =>
        {
            GameObject go = Make.Obj(name);
            // The tag is set before build, so build code can rely on it.
            if (tag != null) go.tag = tag;
            build(go);
            // Filling comes after build, so it only reaches what build left unset. Passing false
            // skips it entirely.
            if (fill) Host.FillPlaceholders(go, 3);
            return go;
        });

        /// <summary>A pooled damage area (no clips): a trigger of that radius hitting the target's tag for stay seconds (-1: until ended).</summary>
        private static GameObject Effect(string name, float stay, float radius, EntityType target) => Prefab(name, go =>
        {
            Make.Add<DamageEffectController>(go, ("stayDuration", stay), ("targetEntity", target));
            // A radius of 0 (or less) adds no collider, so such an effect never hits anything
            // through its own trigger.
            if (radius > 0f) Trigger(go, radius);
        }, null, false);

        private static GameObject Indicator(string name) => Prefab(name, go =>
            Make.Add<CombatIndicatorController>(go, ("fullSizeGameObject", Make.Obj("FullSize", go)), ("changeSizeGameObject", Make.Obj("ChangeSize", go))));

        private static void Trigger(GameObject go, float radius)
        {
            // Each call adds another CircleCollider2D, so calling it twice on one object gives two
            // triggers.
            var collider = Make.Add<CircleCollider2D>(go);
            collider.radius = radius;
            collider.isTrigger = true;
        }

        private static GameObject Area(GameObject parent, string name, float radius)
        {
            // The child keeps the parent's transform, and its trigger is the only component added
            // here.
            GameObject go = Make.Obj(name, parent);
            Trigger(go, radius);
            return go;
        }

        /// <summary>
        /// The clip is empty apart from its name.
        /// </summary>
        private static AnimationClip Clip(string name) => new AnimationClip { name = name };

        /// <summary>One clip per character, in PlayerCharacterEnum order.</summary>
        private static AnimationClip[] Clips(string name) => Enum.GetNames(typeof(PlayerCharacterEnum)).Select(n => Clip(name + n)).ToArray();

        /// <summary>
        /// There is one pool per template, in order. A repeated template gives a repeated pool.
        /// </summary>
        private static ObjectPool[] Pools(params GameObject[] templates) => templates.Select(t => ObjectPool.Create(t)).ToArray();

        private static AssetLabelReference Label(string label, params GameObject[] templates)
        {
            // Each template's pool is registered under the label, and the returned reference
            // carries only the label string.
            foreach (ObjectPool pool in Pools(templates)) Host.RegisterLabel(label, pool);
            return new AssetLabelReference { labelString = label };
        }
    }
}
