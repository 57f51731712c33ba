/*
 * Builds one or more prefabs per magic skill and records in SkillFields, for each SkillTypeEnum
 * value, the field-name and value pairs its controller should get. All GameObject values in the
 * table are then pooled, with array values expanded. Those pools are appended to the magicPools
 * array of the master pool prefab's ObjectPoolInitializer, so RunAssets must already have built
 * and registered that prefab. Local helpers cover the common shapes: bullets with a 0.3 trigger,
 * areas that hit enemies, plain poolable objects and nine-entry level arrays. Values that are not
 * prefabs, such as numbers, vectors and float arrays, are left out of the pools.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BulletSystem;
using CombatSystem;
using MagicSystem;
using ObjectPoolerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using static SkillSystem.SkillTypeEnum;

namespace Player
{
    /// <summary>
    /// The magic skills' prefabs, each named after its skill (the pool name its controller asks for), and the plain
    /// values of each skill controller's serialized fields; their pools join the master pool prefab's magic pools.
    /// Areas at random spots reach over the whole attack range (8; GravityField's is scaled to half its Size); those on
    /// the player or on an enemy are small. Each cast ends within the 1 s cooldown, so casts never overlap.
    /// </summary>
    internal static partial class GameAssets
    {
        /// <summary>Each magic skill controller's serialized fields (prefabs and plain values), by SkillTypeEnum.</summary>
        public static Dictionary<SkillTypeEnum, (string field, object value)[]> SkillFields;

        static partial void SkillAssets()
        {
            // A bullet's extra fields go straight to its PlayerBulletController. It gets no tag
            // and no placeholder filling.
            GameObject Bullet(string name, params (string, object)[] fields) =>
                Prefab(name, go => { Make.Add<PlayerBulletController>(go, fields); Trigger(go, 0.3f); }, null, false);
            // An area with radius 0 gets no collider, as in ThunderStrike, ManaShield, DarkVile
            // and Alchemist.
            GameObject Area(string name, float stay, float radius) => Effect(name, stay, radius, EntityType.Enemy);
            GameObject Plain(string name) => Prefab(name, go => Make.Add<PoolableMonoBehaviour>(go), null, false);
            // Levels holds nine references to one template, so Distinct later pools it only once.
            GameObject[] Levels(GameObject prefab) => Enumerable.Repeat(prefab, 9).ToArray();
            (string, object)[] F(params (string, object)[] fields) => fields;

            SkillFields = new Dictionary<SkillTypeEnum, (string, object)[]>
            {
                // A stay of -1 keeps an area until it is ended, and 0.3 or 0.5 times it out.
                // AcidField and StarFall use radius 9, LifeSeed's trigger is 9, and GravityField's
                // 18 at half scale also reaches 9.
                [ThunderStrike] = F(("skillPrefab", Area("ThunderStrike", 0.3f, 0f))),
                [IceBlast] = F(("skillPrefab", Area("IceBlast", 0.3f, 2f))),
                [WindCutter] = F(("skillPrefab", Bullet("WindCutter"))),
                [FireBall] = F(("skillPrefab", Bullet("FireBall"))),
                [StoneBullet] = F(("skillPrefab", Bullet("StoneBullet")), ("secondPrefab", Bullet("StoneShard")), ("projectileCount", 4), ("distance", 0.5f)),
                [ManaOrb] = F(("skillPrefab", Bullet("ManaOrb")), ("skillPrefab2", Area("ManaOrbBurst", 0.3f, 1.5f))),
                [AcidField] = F(("skillPrefab", Prefab("AcidFlask", go => Make.Add<BulletToPositionController>(go, ("baseSpeed", 10f)), null, false)),
                    ("spawnObjectPrefab", Area("AcidField", 1f, 9f))),
                [StarFall] = F(("skillPrefab", Area("StarFall", 0.3f, 9f))),
                [LifeSeed] = F(("skillPrefab", Prefab("LifeSeed", go => { Make.Add<LifeSeedBullet>(go, ("duration", 1f)); Trigger(go, 9f); }, null, false))),
                [LightMissile] = F(("skillPrefab", Bullet("LightMissile", ("isMissile", true), ("rotateSpeed", 10f), ("rotateDuration", 1f))),
                    ("delayBetweenBullet", 0.1f), ("distanceFromPlayer", 0.5f)),
                [GroundShake] = F(("skillPrefab", Levels(Area("GroundShake", -1f, 2f))), ("delayBetweenRound", 0.3f), ("delayBeforeStop", 0.1f)),
                [LightRay] = F(("skillPrefab", Area("LightRay", -1f, 1f)), ("projectileCount", 4), ("baseDuration", 1f), ("baseSizeVector2", Vector2.one),
                    ("distanceFromPlayer", 1f)),
                [ManaShield] = F(("skillPrefab", Area("ManaShield", -1f, 0f))),
                [DarkVile] = F(("skillPrefab", Area("DarkVile", -1f, 0f)), ("areaDamagePrefab", Area("DarkVileBurst", 0.3f, 2f))),
                [StoneGaze] = F(("skillPrefab", Area("StoneGaze", 0.3f, 2f))),
                [SparkArrow] = F(("skillPrefab", Bullet("SparkArrow")), ("delayBeforeRotate", 0.2f)),
                [SummonMelee] = F(("spawnObjectPrefab", Area("SummonMelee", 0.5f, 1.5f)), ("targetMaxDistance", 1f)),
                [SummonProjectile] = F(("skillPrefab", Plain("Summon")), ("spawnObjectPrefab", Bullet("SummonShot")), ("startDistance", 1f)),
                [Alchemist] = F(("skillPrefab", Area("Alchemist", 0.3f, 0f))),
                [LightningField] = F(("skillPrefab", Prefab("LightningField", go =>
                {
                    Make.Add<PlayerBulletController>(go);
                    // The damage trigger of radius 2 is on the Field child and stays until ended.
                    // The root's bullet controller has no trigger of its own.
                    Trigger(Make.Child<DamageEffectController>(go, "Field", ("stayDuration", -1f), ("targetEntity", EntityType.Enemy)).gameObject, 2f);
                }, null, false)), ("baseDuration", 1f)),
                [Tornado] = F(("skillPrefab", Bullet("Tornado", ("baseSpeed", 5f))), ("moveDistance", 2f), ("rotateCount", 2)),
                [GravityField] = F(("skillPrefab", Levels(Area("GravityField", -1f, 18f))), ("pullSpeed", 1f), ("baseDuration", 1f)),
                [CompassWind] = F(("skillPrefab", Bullet("CompassWind")), ("anglePerRotate", 45f), ("delayBeforeRotate", 0.2f), ("rotateDuration", 0.2f),
                    ("delayBetweenRound", 0.2f), ("rotateCount", 2)),
                [WindBoomerang] = F(("skillPrefab", Bullet("WindBoomerang")), ("bulletDuration", 2f)),
                [Garlic] = F(("skillPrefab", Area("Garlic", -1f, 2f))),
                [Shard] = F(("skillPrefab", Bullet("Shard")), ("projectileCount", 8), ("delayBetweenRound", 0.2f), ("delayBetweenPattern", 0.1f),
                    ("anglePattern", new[] { 0f, 22.5f })),
                [Whirlwind] = F(("skillPrefab", Bullet("Whirlwind")), ("delayBetweenRound", 0.2f), ("bulletDuration", 2f), ("baseRotateAngle", 30f)),
                [Wisp] = F(("skillPrefab", Area("Wisp", -1f, 0.5f)), ("wispVisual", Host.BuildAsset(() => Make.Obj("WispVisual"))),
                    ("baseRotateAngle", 10f), ("minDistance", 0.5f), ("maxDistance", 2f)),
                [BurningBullet] = F(("skillPrefab", Bullet("BurningBullet")), ("roundCount", 2), ("delayBetweenRound", 0.2f), ("minAngleDifference", 45f)),
                [LeafBlade] = F(("skillPrefab", Bullet("LeafBlade")), ("baseRotateAngle", 90f), ("movingDuration", 0.3f), ("rotateDuration", 0.3f)),
                [DeathBlade] = F(("skillPrefab", Bullet("DeathBlade"))),
                [MetalBlade] = F(("skillPrefab", Prefab("MetalBlade", go =>
                {
                    Make.Add<DamageEffectController>(go, ("stayDuration", -1f), ("targetEntity", EntityType.Enemy));
                    // The size controller is given a Glow child, and the blade's damage and 0.5
                    // trigger sit on the root.
                    Make.Add<MetalBladeSizeController>(go, ("glowGameObject", Make.Obj("Glow", go)));
                    Trigger(go, 0.5f);
                }, null, false)), ("minAngleDifference", 45f), ("distance", 1f), ("delayBeforeRotate", 0.1f), ("rotateDuration", 0.3f),
                    ("rotateAngle", 360f), ("delayBeforeDisappeared", 0.2f)),
                [Spirit] = F(("skillPrefab", Plain("Spirit")), ("particlePrefabs", Levels(Plain("SpiritParticle"))), ("startDistance", 1f), ("summonCount", 2f),
                    ("spawnObjectPrefab", Area("SpiritSpike", -1f, 1f)), ("spawnObjectStartDistance", 0.5f), ("spawnObjectSummonCount", 3f),
                    ("spawnObjectAngle", 30f), ("delayBetweenRound", 0.2f), ("maxSize", 3f), ("changeSizeDuration", 0.2f)),
                [BeamShot] = F(("skillPrefab", new[] { Area("BeamShot", 0.3f, 1.5f) }), ("startDistance", 1f)),
                [Storm] = F(("skillPrefab", Bullet("Storm")), ("startDistance", 0.5f), ("distanceFromCenter", 0.3f), ("delayBetweenRound", 0.2f)),
                [Flamethrower] = F(("skillPrefab", Area("Flamethrower", 0.3f, 1f)), ("startDistance", 1f), ("baseDuration", 0.5f), ("baseDelayBetween", 0.1f),
                    ("lerpValue", 10f)),
                [Slash] = F(("skillPrefab", Area("Slash", -1f, 1f)), ("startDistance", 1f), ("angle", 90f), ("moveDuration", 0.3f), ("delayBetweenSlash", 0.1f)),
                [AbsoluteZero] = F(("skillPrefab", Plain("AbsoluteZero")), ("duration", 0.5f)),
                [ReverseCurve] = F(("skillPrefab", Bullet("ReverseCurve")), ("skill2Prefab", Bullet("ReverseCurveBack", ("isMissile", true), ("rotateSpeed", 10f),
                    ("rotateDuration", 5f))), ("delayBetweenBullet", 0.2f), ("distanceFromPlayer", 0.5f), ("releaseDistance", 0.5f)),
                [FireRun] = F(("skillPrefab", Area("FireRun", -1f, 1f)), ("defaultDuration", 1f))
            };

            // magicPools is a non-public instance field, so it is read and replaced through
            // reflection.
            var pools = typeof(ObjectPoolInitializer).GetField("magicPools", BindingFlags.Instance | BindingFlags.NonPublic);
            // This is the master pool prefab built by RunAssets, whose magic pools already hold
            // SkillEffect.
            var initializer = ((GameObject)Host.GetAsset(MasterPoolKey)).GetComponent<ObjectPoolInitializer>();
            // Each value is flattened: a GameObject array gives its entries, anything else is cast
            // with `as`, so values that are not GameObjects become null.
            var templates = SkillFields.Values.SelectMany(f => f).Select(f => f.value).SelectMany(v => v as GameObject[] ?? new[] { v as GameObject });
            // Nulls and WispVisual are dropped, and Distinct pools a template used several times
            // only once. The new pools are added after the existing ones rather than replacing
            // them.
            pools.SetValue(initializer, ((ObjectPool[])pools.GetValue(initializer))
                .Concat(Pools(templates.Where(t => t != null && t.name != "WispVisual").Distinct().ToArray())).ToArray());
        }
    }
}
