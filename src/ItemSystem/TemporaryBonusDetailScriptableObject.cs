/*
 * Asset for a temporary bonus: one bonus type with arrays of entries, icons, names, required
 * building levels and gold costs, all set in the inspector.
 */
using System;
using TemporaryBonusType = ItemSystem.TemporaryBonusType;
using UnityEngine;
using Random = UnityEngine.Random;
using Range = UnityEngine.SocialPlatforms.Range;

namespace ItemSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/TemporaryBonusDetailScriptableObject/TemporaryBonusDetailScriptableObject", order = 3)]
    public class TemporaryBonusDetailScriptableObject : ScriptableObject
    {
        public TemporaryBonusType bonusType;
        public BonusStruct[] bonusStruct;
        public Sprite[] bonusIconSprite;
        public string[] bonusName;
        public int[] buildingLevelRequired;
        public int[] bonusGoldCost;
    }
}
