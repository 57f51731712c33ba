/*
 * Six boss identifiers; the same names in EnemyEntityEnum have other values, so RevengerBoss is 0
 * here but 21 there.
 */
namespace ItemSystem
{
    public enum BossEntityEnum {
        RevengerBoss,
        LichBoss,
        VampireBoss,
        PuppeteerBoss,
        MassOfMadnessBoss,
        TheQueenBoss
    }
}
