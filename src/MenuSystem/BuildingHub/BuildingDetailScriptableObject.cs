/*
 * Designer-authored data for one building: name, sprites per level, the type key used by lookups,
 * cost per level and description texts.
 */
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/BuildingData/BuildingDetailScriptableObject", order = 0)]
    public class BuildingDetailScriptableObject: ScriptableObject
    {
        public string buildingName;
        /// <summary>
        /// Indexed by the current level, from 0 up to the cost count, so this array needs one more
        /// entry than BuildingResourceRequirementForEachLevel.
        /// </summary>
        public BuildingStateSprite[] buildingStateSprite;
        public BuildingTypeEnum BuildingTypeEnum;
        public BuildingResourceRequirement[] BuildingResourceRequirementForEachLevel;
        [TextArea]
        public string GenericDescription;
        [TextArea]
        public string[] UpgradeDescription;
    }
}
