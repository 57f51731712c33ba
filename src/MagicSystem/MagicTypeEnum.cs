/*
 * Thirty-three magic kinds valued by declaration order, from ThunderStrike at 0 to Spirit at 32;
 * MagicData pairs one of them with a MagicLevel.
 */
namespace MagicSystem
{
    public enum MagicTypeEnum
    {
        ThunderStrike,
        IceBlast,
        WindCutter,
        FireBall,
        StoneBullet,
        ManaOrb,
        AcidField,
        StarFall,
        LifeSeed,
        LightMissile,
        LightOrb,
        LightRay,
        ManaShield,
        DarkVile,
        StoneGaze,
        SparkArrow,
        SummonMelee,
        SummonProjectile,
        Alchemist,
        LightningCone,
        Tornado,
        GravityField,
        CompassWind,
        WindBoomerang,
        Garlic,
        Shard,
        Whirlwind,
        Wisp,
        BurningBullet,
        LeafBlade,
        DeathBlade,
        MetalBlade,
        Spirit
    }
}
