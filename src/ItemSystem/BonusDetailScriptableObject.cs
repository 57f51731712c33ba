/*
 * Data for bonuses. The asset pairs a bonus type and an icon with a list of entries, each holding
 * a name, a numeric value and a description. BuildingBonusStruct adds a gold cost to each entry.
 */
using System;
using TemporaryBonusType = ItemSystem.TemporaryBonusType;
using UnityEngine;

namespace ItemSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/BonusDetailScriptableObject", order = 2)]
    public class BonusDetailScriptableObject : ScriptableObject
    {
        public BonusTypeEnum bonusType;
        public BonusStruct[] bonusStructList;
        public Sprite bonusIconSprite;
    }

    [Serializable]
    public class BonusStruct
    {
        public string name;
        public float bonusValue;
        [TextArea] public string description;
    }
}

namespace ItemSystem
{
    [Serializable]
    public class BuildingBonusStruct:BonusStruct
    {
        /// <summary>
        /// Gold needed for this entry.
        /// </summary>
        public int requiredGold;
    }
}
