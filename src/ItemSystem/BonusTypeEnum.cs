/*
 * Eight stat bonus kinds, from Health at 0 to DropRate at 7.
 */
namespace ItemSystem
{
    public enum BonusTypeEnum
    {
        Health,
        MoveSpeed,
        Damage,
        Defense,
        Growth,
        CriticalRate,
        CriticalPower,
        DropRate
    }
}
