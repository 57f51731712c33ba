/*
 * Sets up everything a run needs on objects already in the scene: three stage maps, the factory
 * and its three spawn sequences, per-enemy data, drops, effect managers, run bonuses and the
 * player. RunData performs all of these steps, and it calls Sequence once per stage and Enemy once
 * per enemy value. Skills builds the player's skill controller object tree by reflection. The
 * Ranged and Exploding arrays decide which enemies Enemy gives extra attack fields. Several steps
 * index GameAssets arrays by position, so those arrays must be long enough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.CollectSystem;
using CollectSystem;
using DataManagerSystem;
using EnemiesSystem;
using EntitySystem;
using EXPSystem;
using FactorySystem;
using ItemSystem;
using MapSystem;
using MenuSystem.BuildingHub;
using PlayerSystem;
using SkillSystem;
using SpawnEventSystem;
using UnityEngine;
using Utilities;
using Object = UnityEngine.Object;

namespace Player
{
    internal static partial class GameData
    {
        /// <summary>Enemies that shoot and that explode on contact (every other enemy only touches).</summary>
        private static readonly EnemyEntityEnum[] Ranged = { EnemyEntityEnum.Necromancer, EnemyEntityEnum.Cultist, EnemyEntityEnum.Skull };
        /// <summary>
        /// Enemy tests membership in both arrays separately, so an enemy listed in both would
        /// receive both sets of fields.
        /// </summary>
        private static readonly EnemyEntityEnum[] Exploding = { EnemyEntityEnum.RatBloated, EnemyEntityEnum.FleshWisher, EnemyEntityEnum.Floater };

        static partial void RunData()
        {
            // Makes Stage1 to Stage3 from i = 0 to 2. Each is a 5 × 5 grid that uses the same Tile
            // prefab for the floor, every border and blank cells.
            var maps = Enumerable.Range(0, 3).Select(i => Make.Data<MapGenerationData>("Stage" + (i + 1),
                ("rowCount", 5), ("columnCount", 5), ("mapPrefab", new[] { GameAssets.Tile }), ("topBorderPrefab", GameAssets.Tile),
                ("leftBorderPrefab", GameAssets.Tile), ("rightBorderPrefab", GameAssets.Tile), ("bottomBorderPrefab", GameAssets.Tile),
                ("blankPrefab", GameAssets.Tile), ("arenaPrefab", GameAssets.Arena), ("mapName", "Stage" + (i + 1)),
                ("mapBestiarySprite", new Sprite { name = "Stage" + (i + 1) }), ("mapDescription", "The Stage" + (i + 1)))).ToArray();
            Make.Set(Object.FindObjectOfType<MapGenerator>(), "mapGenerationDatas", maps);

            // The first argument to Sequence is the stage index. It selects
            // GameAssets.AreaDamage[stage], so AreaDamage needs at least three entries.
            Make.Add<FactoryController>(Object.FindObjectOfType<FactoryController>().gameObject,
                ("entityHolder", Make.Obj("EntityHolder")), ("baseEnemyPrefab", GameAssets.BaseEnemy),
                ("spawnEnemySequenceScripableObjectList", new[]
                {
                    Sequence(0, EnemyEntityEnum.Rat, EnemyEntityEnum.Necromancer, EnemyEntityEnum.RatBloated, BossEntityEnum.RevengerBoss, BossEntityEnum.LichBoss),
                    Sequence(1, EnemyEntityEnum.Skeleton, EnemyEntityEnum.Cultist, EnemyEntityEnum.FleshWisher, BossEntityEnum.VampireBoss, BossEntityEnum.PuppeteerBoss),
                    Sequence(2, EnemyEntityEnum.GhoulWalk, EnemyEntityEnum.Skull, EnemyEntityEnum.Floater, BossEntityEnum.MassOfMadnessBoss, BossEntityEnum.TheQueenBoss)
                }),
                ("hoardPrefab", GameAssets.Hoard), ("hoardSpeed", 2f), ("hoardDistant", 8f), ("hoardDuration", 6f),
                ("minDistance", new Vector2(-1f, -1f)), ("maxDistance", new Vector2(1f, 1f)),
                ("randomAreaDamageIndicatorPrefab", GameAssets.AreaIndicator), ("indicatorScale", Vector2.one),
                ("randomAreaDamageDistant", new Vector2(1f, 4f)), ("offsetPrefabTime", 0.1f),
                ("structurePrefab", GameAssets.Structure), ("minStructureDistance", 3f), ("maxStructureDistance", 5f), ("minAngle", 30f));

            // Enemy is called for every EnemyEntityEnum value, including the boss names, and it
            // tells bosses apart by name.
            Make.Set(Object.FindObjectOfType<EnemyDataManager>(), "enemyDataScriptableObjects",
                Enum.GetValues(typeof(EnemyEntityEnum)).Cast<EnemyEntityEnum>().Select(Enemy).ToArray());

            var drops = Object.FindObjectOfType<ItemDropController>();
            Make.Add<ItemDropController>(drops.gameObject, ("expGem", GameAssets.ExpGem), ("magnetGem", GameAssets.MagnetGem), ("meal", GameAssets.Meal),
                ("resource", GameAssets.Resource), ("chest", GameAssets.Chest), ("directionChestIndicator", GameAssets.ChestIndicator));
            // Particles are read at indexes 0 to 4, so the array needs at least five entries.
            var particles = GameAssets.Particles;
            var materials = Make.Add<MaterialManager>(Object.FindObjectOfType<MaterialManager>().gameObject, ("dustEffectPrefab", particles[0]),
                ("shieldHitEffectPrefab", particles[1]), ("rockEffectPrefab", particles[2]), ("playerGetHitEffectPrefab", particles[3]),
                ("enemyExplosionParticle", particles[4]));
            Host.FillPlaceholders(materials, materials.transform, 3);
            var sprites = Object.FindObjectOfType<SpriteManager>();
            Host.FillPlaceholders(sprites, sprites.transform, 3);

            // Indexed by (int)b, so BonusTypeEnum values are expected to run from 0 to 7, and a
            // value of 8 or more would throw IndexOutOfRangeException. Levels 0 to 3 multiply the
            // step. A step of 20 gives 0, 20, 40 and 60, and a step of 0.5 gives 0, 0.5, 1 and
            // 1.5.
            float[] bonusSteps = { 20f, 0.5f, 0.2f, 5f, 0.2f, 5f, 10f, 5f };
            Make.Set(Object.FindObjectOfType<ItemDataManager>(), "bonusDetailScriptableObjectList",
                Enum.GetValues(typeof(BonusTypeEnum)).Cast<BonusTypeEnum>().Select(b => Make.Data<BonusDetailScriptableObject>(b.ToString(),
                    ("bonusType", b), ("bonusStructList", Enumerable.Range(0, 4).Select(level => new BonusStruct
                    {
                        name = b + " " + level, bonusValue = level * bonusSteps[(int)b], description = b + " +" + level * bonusSteps[(int)b]
                    }).ToArray()))).ToArray());

            // The burst controllers are made as children of the PlayerDataManager's own object.
            // The skill controller comes from Skills, which builds its own separate root object.
            var playerData = Object.FindObjectOfType<PlayerDataManager>();
            Make.Add<PlayerDataManager>(playerData.gameObject, ("playerPrefab", GameAssets.PlayerPrefab),
                ("mainStat", new PlayerMainStatStruct { health = 100f, moveSpeed = 4f, growth = 1f, damage = 1f, criticalPower = 50f }),
                ("playerSkillController", Skills()),
                ("burstParticleController", Make.Child<BurstParticleController>(playerData.gameObject, "BurstParticle",
                    ("adventureBurstParticlePrefab", GameAssets.BurstParticles[0]), ("hunterBurstParticlePrefab", GameAssets.BurstParticles[1]),
                    ("knightBurstParticlePrefab", GameAssets.BurstParticles[2]))),
                ("mageBurstController", Make.Child<MageBurstController>(playerData.gameObject, "MageBurst", ("baseSizeVector2", Vector2.one),
                    ("distanceFromPlayer", 2f), ("skillPrefab", GameAssets.MageBurstEffect), ("rotateSpeed", 90f))),
                ("sageBurstController", Make.Child<SageBurstController>(playerData.gameObject, "SageBurst",
                    ("attackPrefab", GameAssets.SageBurstEffect), ("size", Vector2.one))));
        }

        /// <summary>
        /// The skill controllers, one object each with its EffectOnCollideController (weapons deal weapon damage).
        /// The starting weapons get their prefabs; every other skill's prefab fields get the plain skill effect.
        /// </summary>
        private static PlayerSkillController Skills()
        {
            // A root object that every skill component sits under as a child.
            GameObject root = Make.Obj("PlayerSkillController");
            var controller = Make.Add<PlayerSkillController>(root, ("ignoreCheckEnemyList", new SkillTypeEnum[0]));
            // Indexed as weapons[weapon][prefab]. The sword reads three prefabs at index 1, and
            // each of the other four weapons reads one.
            var weapons = GameAssets.WeaponPrefabs;
            // Every private instance field of PlayerSkillController whose type implements
            // IPlayerSkill gets its own child object named after that type.
            foreach (FieldInfo field in typeof(PlayerSkillController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                         .Where(f => typeof(IPlayerSkill).IsAssignableFrom(f.FieldType)))
            {
                GameObject go = Make.Obj(field.FieldType.Name, root);
                // The collide controller is added before the skill component. isWeaponDamage is
                // true only for types declared in the WeaponSystem namespace.
                Make.Add<EffectOnCollideController>(go, ("isWeaponDamage", field.FieldType.Namespace == "WeaponSystem"));
                // AddComponent with the field's runtime type creates the concrete skill, which is
                // then stored in the controller's field.
                var skill = (MonoBehaviour)go.AddComponent(field.FieldType);
                field.SetValue(controller, skill);
                // These weapon-specific assignments run before the loop below. That loop fills
                // only GameObject fields that are still null, so the real weapon prefabs are kept.
                if (skill is WeaponSystem.BowAttackController) Make.Set(skill, "attackPrefab", weapons[0][0]);
                if (skill is WeaponSystem.SwordAttackController)
                    Make.Add<WeaponSystem.SwordAttackController>(go, ("attackPrefab", weapons[1][0]), ("swordStaticPrefab", weapons[1][1]),
                        ("swingPrefab", weapons[1][2]), ("swordDistanceX", 10f), ("swordDistanceXMin", 5f), ("swordDistanceYMin", 0.5f),
                        ("swordDistanceYMax", 1.5f), ("swordRotationDuration", 0.2f), ("swordMoveDuration", 0.3f));
                if (skill is WeaponSystem.WandAttackController) Make.Set(skill, "attackPrefab", weapons[2][0]);
                if (skill is WeaponSystem.ShieldAttackController) Make.Set(skill, "attackPrefab", weapons[3][0]);
                if (skill is WeaponSystem.KnifeAttackController)
                    Make.Add<WeaponSystem.KnifeAttackController>(go, ("knifeGameObject", weapons[4][0]), ("knifeDistance", 1.5f));
                // Only serialized fields are visited: public ones, or those marked with
                // SerializeField.
                foreach (FieldInfo prefab in field.FieldType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                             .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    // A null GameObject field gets SkillEffect, and a null GameObject[] field gets
                    // nine copies of it.
                    if (prefab.FieldType == typeof(GameObject) && prefab.GetValue(skill) == null) prefab.SetValue(skill, GameAssets.SkillEffect);
                    if (prefab.FieldType == typeof(GameObject[]) && prefab.GetValue(skill) == null)
                        prefab.SetValue(skill, Enumerable.Repeat(GameAssets.SkillEffect, 9).ToArray());
                }
            }
            return controller;
        }

        /// <summary>
        /// A stage's sequence: its normal enemy keeps a population of 8 (checked every 2 s), a ranged and an exploding
        /// one 2 each from 3 s; area damage at 5 s, a horde at 8 s; its two bosses at 4 and 8 minutes; a healing,
        /// an EXP and a buff structure.
        /// </summary>
        private static SpawnEnemySequenceScripableObject Sequence(int stage, EnemyEntityEnum normal, EnemyEntityEnum ranged,
            EnemyEntityEnum exploding, BossEntityEnum firstBoss, BossEntityEnum secondBoss)
        {
            // Each tuple is (enemy, count, start, stop). Every tuple in a call shares the one
            // spawn interval.
            SpawnEnemyPatternDetailStruct Pattern(int interval, params (EnemyEntityEnum enemy, int count, int start, int stop)[] details) =>
                new SpawnEnemyPatternDetailStruct
                {
                    spawnInterval = interval,
                    SpawnEnemyDetailStructList = details.Select(d => new SpawnEnemyDetailStruct
                        { entityEnum = d.enemy, count = d.count, startSpawnAt = d.start, stopSpawnAt = d.stop }).ToArray()
                };
            // Finds the EnemyEntityEnum member with the same name as the boss. Enum.Parse throws
            // ArgumentException when no member has that name.
            EnemyEntityEnum Boss(BossEntityEnum boss) => (EnemyEntityEnum)Enum.Parse(typeof(EnemyEntityEnum), boss.ToString());
            // Named Sequence1 to Sequence3. The normal enemy uses interval 2 and count 8 from 0 to
            // 3600. The special enemies use interval 5 and count 2 each from 3. The bosses use
            // interval 0 and stop 0, starting at 240 and 480.
            return Make.Data<SpawnEnemySequenceScripableObject>("Sequence" + (stage + 1),
                ("normalEnemySpawnList", new[] { Pattern(2, (normal, 8, 0, 3600)) }),
                ("specialEnemySpawnList", new[] { Pattern(5, (ranged, 2, 3, 3600), (exploding, 2, 3, 3600)) }),
                ("bossEnemySpawnList", new[] { Pattern(0, (Boss(firstBoss), 1, 240, 0)), Pattern(0, (Boss(secondBoss), 1, 480, 0)) }),
                ("hoardEventList", new[] { new HoardEventStruct { enemyType = normal, enemyCount = 5, spawnAt = 8 } }),
                ("randomAreaDamageList", new[]
                {
                    new RandomAreaDamageEventStruct
                    {
                        // The area prefab changes per stage. Three areas per round, two rounds one
                        // second apart, after a one-second delay, starting at 5.
                        areaPrefab = GameAssets.AreaDamage[stage], damage = 5f, areaCount = 3, delayBeforeSpawn = 1f, roundCount = 2,
                        delayBetweenRound = 1f, spawnAt = 5
                    }
                }),
                ("structureDetailList", new[]
                {
                    new InteractStructureDetail(InteractStructureType.Heal, 20f, 1),
                    new InteractStructureDetail(InteractStructureType.Exp, 10f, 1),
                    new InteractStructureDetail(InteractStructureType.StatBuff, 0f, 1,
                        new[] { new PlayerStatBuff { buffStat = new PlayerMainStatStruct { damage = 1f }, duration = 10f } })
                }));
        }

        /// <summary>An enemy: 10 HP (bosses 300), touches for 5; the ranged ones shoot, the exploding ones (30 HP, faster) explode.</summary>
        private static EnemyDataScriptableObject Enemy(EnemyEntityEnum enemy)
        {
            // An enemy counts as a boss when BossEntityEnum has a member with the same name. That
            // gives it 300 HP and the Boss EXP drop instead of 10 HP and Small.
            bool boss = Enum.IsDefined(typeof(BossEntityEnum), enemy.ToString());
            // Each resource type is dropped at chance 20 with amount 1, and the meal drop chance
            // is 5.
            var fields = new List<(string, object)>
            {
                ("enemyEntityEnum", enemy), ("enemyName", enemy.ToString()),
                ("baseStat", new EnemyStatStruct { health = boss ? 300f : 10f, moveSpeed = 2f, damage = 5f }),
                ("expSizeDrop", boss ? ExpSize.Boss : ExpSize.Small), ("mealDropChance", 5f),
                ("resourceDrop", Enum.GetValues(typeof(ResourceTypeEnum)).Cast<ResourceTypeEnum>()
                    .Select(r => new ResourceDropAttribute { ResourceType = r, DropChance = 20, Amount = 1 }).ToArray()),
                ("spriteScale", Vector3.one), ("footScale", Vector3.one), ("shadowScale", Vector3.one),
                ("mainColliderIsTrigger", true), ("mainColliderSize", new Vector2(0.8f, 0.8f)), ("footColliderSize", new Vector2(0.5f, 0.3f))
            };
            if (Ranged.Contains(enemy))
                fields.AddRange(new (string, object)[] { ("bulletPrefab", GameAssets.EnemyBullet), ("haveRangeAttack", true),
                    ("baseDelayAttack", 2f), ("baseMoveRangeRange", 4f), ("baseRangeAttackRange", 6f) });
            // Exploding enemies append a second baseStat pair after the first, with 30 health and
            // move speed 3. The array passed on keeps both pairs, the exploding one last.
            if (Exploding.Contains(enemy))
                fields.AddRange(new (string, object)[] { ("baseStat", new EnemyStatStruct { health = 30f, moveSpeed = 3f, damage = 5f }),
                    ("indicatorPrefabs", GameAssets.ExplosionIndicator), ("explosionPrefab", GameAssets.Explosion),
                    ("explosionChargeTime", 1f), ("explosionSize", 2f), ("explosionDamage", 10f) });
            // Turns the list into the array that Make.Data receives, with pairs in insertion
            // order.
            return Make.Data<EnemyDataScriptableObject>(enemy.ToString(), fields.ToArray());
        }
    }
}
