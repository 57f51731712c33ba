/*
 * Builds the boss prefabs and the attack prefabs they share, then makes one pool per template and
 * registers every pool under each stage's label. Each boss goes through Boss. That adds a trigger
 * body, a nav agent and movement, then the boss's own components in the given order. Defaults then
 * fills zero or null serialized fields by reflection, and the stats are set last. The attack
 * prefabs are built first because boss components take them as field values. One indicator and one
 * damage area serve many attacks. Because the pools are created once, every stage label holds the
 * same pool objects.
 */
using System;
using System.Linq;
using System.Reflection;
using BulletSystem;
using CombatSystem;
using EnemiesSystem.Boss;
using EnemiesSystem.Boss.Lich;
using EnemiesSystem.Boss.MassOfMadness;
using EnemiesSystem.Boss.Puppeteer;
using EnemiesSystem.Boss.Revenger;
using EnemiesSystem.Boss.TheQueen;
using EnemiesSystem.Boss.TheQueen.Guardian;
using EnemiesSystem.Boss.Vampire;
using EntitySystem;
using EXPSystem;
using ItemSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using UnityEngine.AI;
using Utilities;

namespace Player
{
    /// <summary>
    /// The six bosses (each named after its BossEntityEnum value, the pool the factory asks for) and the prefabs their
    /// attacks take from the pools: one indicator and one damage area for all, bullets, the Queen's guardian and eggs,
    /// Mass of Madness's tentacles, the Puppeteer's arena with its bases, beams and dolls. Every stage's boss label
    /// holds all of their pools.
    /// </summary>
    internal static partial class GameAssets
    {
        /// <summary>
        /// Attack prefabs are built before the bosses because the boss builders below pass them in
        /// as field values.
        /// </summary>
        static partial void BossAssets()
        {
            // Shared by every boss attack that needs an indicator or a damage area. The area hits
            // the Player for 0.3 s inside a 1.5 radius.
            GameObject indicator = Indicator("BossIndicator"), area = Effect("BossArea", 0.3f, 1.5f, EntityType.Player);
            // This runs after the prefab is built, so the empty array replaces whatever the
            // slicing list held then.
            Make.Set(indicator.GetComponent<CombatIndicatorController>(), "slicingSpriteRendererList", new SpriteRenderer[0]);
            GameObject lichShot = Prefab("LichShot", go => { Make.Add<LichDelayShotBulletController>(go); Trigger(go, 0.3f); }, Globals.BulletTag);
            GameObject bat = Prefab("VampireBat", go => { Make.Add<VampireBullet>(go, ("speed", 5f)); Trigger(go, 0.3f); }, Globals.BulletTag);
            GameObject queenBullet = Prefab("QueenBullet", go => { Make.Add<TheQueenBullet>(go, ("speed", 5f)); Trigger(go, 0.3f); }, Globals.BulletTag);
            // The guardian fires queenBullet, so queenBullet has to exist before this line.
            GameObject guardian = Prefab("QueenGuardian", go => Make.Add<GuardianController>(go, ("attackPrefab", queenBullet)));
            GameObject egg = Prefab("QueenEgg", go => Make.Add<TheQueenBombSpawnManager>(go));
            // A tentacle's end lasts 1 s: its blast comes at 83% of it, before the tentacle goes back to the pool.
            GameObject tentacle = Prefab("Tentacle", go =>
            {
                // The tentacle's damage trigger sits on a child object, and the manager below is
                // given that child.
                GameObject trigger = Make.Child<ChildColliderController>(go, "TriggerArea").gameObject;
                Trigger(trigger, 1f);
                Make.Add<DamageEffectController>(go, ("targetEntity", EntityType.Player), ("endDuration", 1f));
                Make.Add<MassOfMadnessTentacleManager>(go, ("triggerAreaGameObject", trigger));
            }, null, false);
            GameObject doll = Prefab("PuppeteerDoll", go =>
            {
                Make.Add<DamageEffectController>(go);
                // The doll rushes at speed 5 and is given a RotateRef child as its rotation
                // reference.
                Make.Add<PuppeteerDollRushController>(go, ("speed", 5f), ("rotateRef", Make.Obj("RotateRef", go)));
                Trigger(go, 0.5f);
            }, null, false);
            // The beam's box trigger keeps the BoxCollider2D's default size.
            GameObject beam = Prefab("PuppeteerBeam", go => { Make.Add<PuppeteerStageLineController>(go); Make.Add<BoxCollider2D>(go).isTrigger = true; });
            GameObject beamLine = Prefab("PuppeteerBeamLine", go => { Make.Add<LineRenderer>(go); Make.Add<PoolableMonoBehaviour>(go); });
            GameObject arena = Prefab("PuppeteerArena", go =>
            {
                GameObject group = Make.Obj("Bases", go);
                // The four bases sit at the corners of a 12 by 8 rectangle, in the order
                // bottom-left, bottom-right, top-right, top-left, as Base0 to Base3.
                var bases = new[] { new Vector3(-6f, -4f), new Vector3(6f, -4f), new Vector3(6f, 4f), new Vector3(-6f, 4f) }.Select((position, i) =>
                {
                    var manager = Make.Child<PuppeteerBaseManager>(group, "Base" + i);
                    manager.transform.localPosition = position;
                    return manager;
                }).ToArray();
                // Each link joins opposite corners, 0 with 2 and 1 with 3, so the two links are
                // the diagonals.
                var links = new[]
                {
                    new PuppeteerArenaGroupLinkStruct { linkGameObject1 = bases[0], linkGameObject2 = bases[2] },
                    new PuppeteerArenaGroupLinkStruct { linkGameObject1 = bases[1], linkGameObject2 = bases[3] }
                };
                // There is one position group, the Bases object, with one pattern that holds both
                // links.
                Make.Add<PuppeteerArenaManager>(go, ("positionGroupListGameObject", new[]
                {
                    new PuppeteerArenaGroupStruct
                    {
                        groupParentGameObject = group,
                        patternStructList = new[] { new PuppeteerArenaGroupPatternStruct { groupLinkStruct = links } }
                    }
                }));
            });

            var bosses = new[]
            {
                Boss(BossEntityEnum.RevengerBoss, go =>
                {
                    Parts(go, typeof(RevengerStatusController), typeof(RevengerMoveController), typeof(RevengerAnimationController));
                    Make.Add<RevengerChargeAttackBehaviorBehavior>(go, ("indicator", indicator));
                    // EnemyBullet is the static set by RunAssets, so that method has to run before
                    // this one or the field is still null here.
                    Make.Add<RevengerAxeThrowBehavior>(go, ("attackPrefab", EnemyBullet));
                    Make.Add<RevengerGroundSlamBehavior>(go, ("attackPrefab", area), ("indicator", indicator));
                    Parts(go, typeof(RevengerAttackController), typeof(RevengerStateController));
                }),
                Boss(BossEntityEnum.LichBoss, go =>
                {
                    Parts(go, typeof(LichStatusController), typeof(LichMoveController), typeof(LichAnimationController));
                    Make.Add<LichMissileBehavior>(go, ("skillPrefab", EnemyBullet));
                    Make.Add<LichDelayShotBehavior>(go, ("skillPrefab", lichShot));
                    Make.Add<LichShotgunShotBehavior>(go, ("skillPrefab", lichShot));
                    Make.Add<LichSummonSkullBehavior>(go);
                    // The Collider2D found here is the body trigger that Boss adds before it calls
                    // parts.
                    Make.Add<LichTeleportBehavior>(go, ("collider2D", go.GetComponent<Collider2D>()));
                    Parts(go, typeof(LichAttackController), typeof(LichStateController));
                }),
                Boss(BossEntityEnum.VampireBoss, go =>
                {
                    Parts(go, typeof(VampireStatusController), typeof(VampireMoveController), typeof(VampireAnimationController));
                    Make.Add<VampireSplashBloodBurstAttack>(go, ("attackPrefab", area), ("indicator", indicator));
                    // Swarming bats take this child's object as their reference area, and it
                    // carries a blank sprite named BatArea.
                    var batArea = Make.Child<SpriteRenderer>(go, "BatArea");
                    batArea.sprite = new Sprite { name = "BatArea" };
                    Make.Add<VampireSwarmingBatAttack>(go, ("attackPrefab", bat), ("refAreaPosition", batArea.gameObject));
                    Make.Add<VampireBloodLanceAttack>(go, ("attackPrefab", bat));
                    Make.Add<VampireBloodFrenzyAttack>(go, ("slashPrefab", area), ("slashIndicator", indicator));
                    Parts(go, typeof(VampireAttackController), typeof(VampireStateController));
                }),
                Boss(BossEntityEnum.PuppeteerBoss, go =>
                {
                    Parts(go, typeof(PuppeteerStatusController), typeof(PuppeteerMoveController), typeof(PuppeteerAnimationController));
                    Make.Add<PuppeteerArenaController>(go, ("arena", arena));
                    Make.Add<PuppeteerStagePlayAttack>(go);
                    Make.Add<PuppeteerStageLinerAttack>(go, ("areaPrefab", beam), ("particlePrefab", beamLine), ("bulletPrefab", EnemyBullet));
                    Make.Add<PuppeteerPuppetSpawnAttack>(go, ("puppeteerPuppetSpawnDetailList",
                        new[] { new PuppeteerPuppetSpawnDetail { minionEnum = EnemyEntityEnum.Puppet, minionCount = 2 } }));
                    Make.Add<PuppeteerControlShotAttack>(go, ("bulletPrefab", EnemyBullet));
                    Make.Add<PuppeteerDollRushAttack>(go, ("attackPrefab", doll), ("indicator", indicator));
                    Parts(go, typeof(PuppeteerAttackController), typeof(PuppeteerStateController));
                }),
                Boss(BossEntityEnum.MassOfMadnessBoss, go =>
                {
                    Parts(go, typeof(MassOfMadnessStatusController), typeof(MassOfMadnessMoveController), typeof(MassOfMadnessAnimationController));
                    // The same indicator prefab serves as both the dash indicator and the slash
                    // indicator.
                    Make.Add<MassOfMadnessSlashDash>(go, ("slashPrefab", area), ("indicator", indicator), ("slashIndicator", indicator));
                    Make.Add<MassOfMadnessStickyFloor>(go, ("attackPrefab", area));
                    Make.Add<MassOfMadnessTentaclePillar>(go, ("tentaclePrefab", tentacle), ("explodeIndicatorPrefab", indicator), ("explodePrefab", area));
                    Make.Add<MassOfMadnessTheChaosGround>(go, ("attackPrefab", area), ("indicator", indicator));
                    Make.Add<MassOfMadnessTentacleTrap>(go, ("trapPrefab", tentacle), ("explodeIndicatorPrefab", indicator), ("explodePrefab", area));
                    Parts(go, typeof(MassOfMadnessAttackController), typeof(MassOfMadnessStateController));
                }),
                Boss(BossEntityEnum.TheQueenBoss, go =>
                {
                    Parts(go, typeof(TheQueenStatusController), typeof(TheQueenMoveController), typeof(TheQueenAnimationController));
                    // There is one guardian spawn spot, an empty child at the boss's origin.
                    Make.Add<TheQueenAcidSplashAttack>(go, ("guardian", guardian), ("guardianSpawnPosition", new[] { Make.Obj("GuardianSpot", go) }));
                    // Eggs are the projectiles, the shared area serves as both the shooting and
                    // the landing area, and Crawlers are spawned.
                    Make.Add<TheQueenBombSpawnAttack>(go, ("shootEggPrefab", area), ("projectilePrefab", egg), ("areaPrefab", area),
                        ("areaIndicator", indicator), ("enemyEntityEnum", EnemyEntityEnum.Crawler));
                    Make.Add<TheQueenAcidEruptAttack>(go, ("areaPrefab", area), ("areaIndicator", indicator));
                    Make.Add<TheQueenShockWaveAttack>(go, ("attackPrefab", queenBullet));
                    Parts(go, typeof(TheQueenAttackController), typeof(TheQueenStateController));
                })
            };

            // One pool per template: six bosses and twelve attack prefabs give eighteen pools.
            var pools = Pools(bosses.Concat(new[] { indicator, area, lichShot, bat, queenBullet, guardian, egg, tentacle, doll, beam, beamLine, arena }).ToArray());
            // For each index of FinishedStage, every pool is registered under StageLabel(stage).
            // With three entries, for example, the labels are Stage1 to Stage3. These are the same
            // labels RunAssets gives each stage's area damage.
            for (int stage = 0; stage < ConstantData.FinishedStage.Length; stage++)
                foreach (ObjectPool pool in pools) Host.RegisterLabel(StageLabel(stage), pool);
        }

        /// <summary>
        /// A boss: a trigger body tagged Enemy on a nav agent, then its parts in order (the state controller last, so the
        /// others are awake when it wires them), 300 HP and a boss's EXP, and <see cref="Defaults"/> for what they leave unset.
        /// </summary>
        private static GameObject Boss(BossEntityEnum boss, Action<GameObject> parts) => Prefab(boss.ToString(), go =>
        {
            // The body trigger is added before parts runs, so parts that look up a Collider2D find
            // it.
            Trigger(go, 1f);
            Make.Add<NavMeshAgent>(go);
            Make.Add<MoveTowardBehaviour>(go);
            // Defaults runs after parts, so it only sees the components already added and leaves
            // fields set through Make.Add unchanged unless they are zero.
            parts(go);
            Defaults(go);
            // The first component implementing IActor receives the stats. They are set by field
            // name after Defaults has run.
            Make.Set(go.GetComponent<IActor>(), "baseStat", new EnemyStatStruct { health = 300f, moveSpeed = 2f, damage = 5f });
            Make.Set(go.GetComponent<IActor>(), "expSizeDrop", ExpSize.Boss);
        }, Globals.EnemyTag);

        private static void Parts(GameObject go, params Type[] parts)
        {
            // Components are added in argument order, and the order matters to the boss builders
            // (status and movement first, the state controller last).
            foreach (Type part in parts) go.AddComponent(part);
        }

        /// <summary>
        /// The plainest working values for what a boss's parts leave unset: each attack of its pattern once, in enum order;
        /// empty lists; 1 for a number (seconds, damage, distance, speed), 2 for a count; (1, 1) for a scale or offset.
        /// </summary>
        private static void Defaults(GameObject boss)
        {
            // Only components whose type's namespace starts with EnemiesSystem.Boss are filled, so
            // the nav agent, colliders and MoveTowardBehaviour are left alone. Each type is walked
            // up to MonoBehaviour, and DeclaredOnly reads every field once, at the level that
            // declares it. Only public or [SerializeField] fields are touched.
            foreach (Component part in boss.GetComponents<Component>().Where(c => (c.GetType().Namespace ?? "").StartsWith("EnemiesSystem.Boss")))
                for (Type type = part.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                 .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        object value = field.GetValue(part);
                        Type element = field.FieldType.GetElementType();
                        // A null array field of an enum element gets every enum value in
                        // declaration order, for example a three-value attack enum gives [A, B,
                        // C]. Other null arrays become empty. Non-array fields and lists have no
                        // element type, so they are skipped.
                        if (value == null && element != null) field.SetValue(part, element.IsEnum ? Enum.GetValues(element) : Array.CreateInstance(element, 0));
                        else if (value is float number && number == 0f) field.SetValue(part, 1f);
                        else if (value is int count && count == 0) field.SetValue(part, 2);
                        else if (value is Vector2 scale && scale == Vector2.zero) field.SetValue(part, Vector2.one);
                    }
        }
    }
}
