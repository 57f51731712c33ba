/*
 * Non-serializable holder of temporary bonus values: two integer startup levels and ten float
 * modifiers; as a struct, a default instance has every field at 0.
 */
namespace ItemSystem
{
    public struct TemporaryBonusStruct
    {
        public int startUpBonusLevel;
        public int startUpWeaponLevel;
        public float reviveHealthPercentage;
        public float levelUpHealingValue;
        public float healingItemBonusValue;
        public float ultimateRechargeRateBonusValue;
        public float increaseDamageOnKillPercentValue;
        public float increaseDamageOnKillChancePercentValue;
        public float increaseDamageOnKillDurationValue;
        public float damageBonusValue;
        public float defenseBonusValue;
        public float flatMaxHpBonusValue;
    }
}
