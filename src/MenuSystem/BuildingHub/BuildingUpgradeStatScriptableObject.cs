/*
 * Inspector-editable asset holding ten bonus arrays, nine float and one int reroll count. They
 * cover health, movement speed, damage, defense, growth, weapon damage, magic damage, cooldown,
 * rerolls and drop rate, and the asset can be created from the asset menu.
 */
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/BuildingData/BuildingUpgradeStatScriptableObject", order = 0)]
    public class BuildingUpgradeStatScriptableObject : ScriptableObject
    {
        public float[] BuildingFlatHealthBonus;
        public float[] BuildingPercentMovespeedBonus;
        public float[] BuildingPercentDamageBonus;
        public float[] BuildingPercentDefenseBonus;
        public float[] BuilidngPercentGrowthBonus;
        public float[] BuildingPercentWeaponDamageBonus;
        public float[] BuildingPercentMagicDamageBonus;
        public float[] BuidingPercentCooldownBonus;
        public int[] BuildingRerollCountBonus;
        public float[] BuildingPercentDropRateBonus;
    }
}
