/*
 * Ten temporary bonus kinds, from StarterLevel at 0 to FlatHpIncrease at 9; the trailing comma
 * adds no member.
 */
namespace ItemSystem
{
    public enum TemporaryBonusType
    {
        StarterLevel,
        StarterWeaponLevelUp,
        Revive,
        OnLevelUpHealing,
        DoubleHealingItemValue,
        UltimateRechargeRate,
        OnKillIncreaseDamage,
        DamageIncrease,
        DefenseIncrease,
        FlatHpIncrease,
    }
}
