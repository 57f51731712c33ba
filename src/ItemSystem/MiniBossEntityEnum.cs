/*
 * Four mini-boss identifiers valued 0 to 3, unlike their EnemyEntityEnum values of 33 to 36.
 */
namespace ItemSystem
{
    public enum MiniBossEntityEnum
    {
        ChickenMiniBoss,
        CrawlingGuyMiniBoss,
        SkeletonAxeMiniBoss,
        WormMiniBoss
    }
}
