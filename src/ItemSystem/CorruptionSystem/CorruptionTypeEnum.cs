/*
 * Eight corruption modifier kinds covering monster and boss stats, healing and chest drop rates,
 * and extra mini-bosses.
 */
namespace ItemSystem.CorruptionSystem
{
    public enum CorruptionTypeEnum
    {
        MonsterMaxHp,
        MonsterDamage,
        HealingItemDropRate,
        MonsterTenacity,
        BossMaxHp,
        BossDamage,
        SpawnExtraMiniBoss,
        ChestDropRate
    }
}
