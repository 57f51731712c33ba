/*
 * Full list of 49 enemy identifiers valued by declaration order, from Dummy at 0 to
 * DeathlingEnchanted at 48.
 */
namespace ItemSystem
{
  public enum EnemyEntityEnum
  {
    Dummy,
    Chicken,
    CrawlingGuy,
    Cultist,
    DeathSpider,
    GhoulWalk,
    Necromancer,
    Puppet,
    Rat,
    Skeleton,
    SkeletonSwordShield,
    SkeletonAxe,
    SkeletonSword,
    Skull,
    Soulless,
    Undertaker,
    Worm,
    LesserVampire,
    Deathling,
    FleshWisher,
    Sloper,
    /// <summary>
    /// RevengerBoss is 21 here and 0 in BossEntityEnum, so converting between the two enums has to
    /// go by name, not by integer cast.
    /// </summary>
    RevengerBoss,
    LichBoss,
    VampireBoss,
    PuppeteerBoss,
    Darksteed,
    SkullEnchance,
    Floater,
    FloaterBaby,
    CultistHighPriest,
    Drone,
    MajorDrone,
    Crawler,
    /// <summary>
    /// ChickenMiniBoss is 33 here and 0 in MiniBossEntityEnum; the four mini-bosses take 33 to 36.
    /// </summary>
    ChickenMiniBoss,
    CrawlingGuyMiniBoss,
    SkeletonAxeMiniBoss,
    WormMiniBoss,
    Revenant,
    Harvester,
    Draugr,
    RatBloated,
    Shade,
    MassOfMadnessBoss,
    TheQueenBoss,
    ChickenEnchanted,
    ChickenEnchanted2,
    FleshWisherEnchanted,
    RatEnchanted,
    DeathlingEnchanted
  }
}
