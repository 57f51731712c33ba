/*
 * Ten upgrade kinds; the first five share names and values 0 to 4 with BonusTypeEnum, but DropRate
 * is 9 here and 7 there.
 */
namespace ItemSystem
{
    public enum UpgradeTypeEnum
    {
        Health,
        MoveSpeed,
        Damage,
        Defense,
        Growth,
        WeaponDamage,
        MagicDamage,
        Cooldown,
        Reroll,
        DropRate
    }
}
