/*
 * Identifies each skill, numbered upward from Bow = 0; the numbers are implicit, so inserting a
 * member shifts every later value, including the values stored in SkillData entries.
 */
namespace SkillSystem
{
    public enum SkillTypeEnum
    {
        Bow = 0, Sword, Wand, Shield, Knife, ThunderStrike, IceBlast, WindCutter, FireBall, StoneBullet, ManaOrb, AcidField, StarFall, LifeSeed, LightMissile, GroundShake, LightRay, ManaShield, DarkVile, StoneGaze, SparkArrow, SummonMelee, SummonProjectile, Alchemist, LightningField, Tornado, GravityField, CompassWind, WindBoomerang, Garlic, Shard, Whirlwind, Wisp, BurningBullet, LeafBlade, DeathBlade, MetalBlade, Spirit, BeamShot, Storm, Flamethrower, Slash, AbsoluteZero, ReverseCurve ,FireRun
        
    }
}
