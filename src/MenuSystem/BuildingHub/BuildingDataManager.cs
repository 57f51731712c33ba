/*
 * Looks up building detail assets by type and applies upgrades to the shared counters in
 * Utilities.ConstantData: building levels and wood, iron and gold amounts. One instance registers
 * itself in the static Instance during Awake. The resource check and the deduction both read the
 * cost at the current level, so they must run before UpgradeBuilding raises that level.
 */
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    public class BuildingDataManager : MonoBehaviour
    {
        //DataBase
        public static BuildingDataManager Instance;

        [SerializeField]
        private BuildingDetailScriptableObject[] buildingDetailScriptableObjects;

        private void Awake()
        {
            // A second manager removes only this component, not its GameObject, and the first
            // Instance stays registered.
            if (Instance != null && Instance != this)
            {
                DestroyImmediate(this);
                return;
            }

            Instance = this;
        }

        /// <summary>
        /// Linear search that returns the first asset whose BuildingTypeEnum matches. If none
        /// matches, it logs an error and returns null, so callers that use the result will throw at
        /// that point.
        /// </summary>
        public BuildingDetailScriptableObject GetBuildingData(BuildingTypeEnum buildingType)
        {
            for (int i = 0; i < buildingDetailScriptableObjects.Length; i++)
            {
                if (buildingDetailScriptableObjects[i].BuildingTypeEnum == buildingType)
                {
                    return buildingDetailScriptableObjects[i];
                }
            }

            Debug.LogError("BUILDING DATA NOT FOUND");
            return null;
        }


        public bool IsBuildingMaxLevel(BuildingTypeEnum buildingType)
        {
            // A level equal to the number of cost entries means every upgrade has been paid for:
            // with three entries, a level of 3 counts as maximum.
            return (Utilities.ConstantData.BuildingLevel[(int)buildingType] == GetBuildingData(buildingType).BuildingResourceRequirementForEachLevel.Length);
        }

        public bool IsHaveEnoughResourceToBuild(BuildingTypeEnum buildingType)
        {
            BuildingDetailScriptableObject tempBuildingDetailScriptableObject = GetBuildingData(buildingType);
            // The current level indexes the cost of the next upgrade, so this index is out of
            // range at max level; call IsBuildingMaxLevel first.
            int tempBuildingLevel = Utilities.ConstantData.BuildingLevel[(int)buildingType];

            bool isMeetWoodRequirement = tempBuildingDetailScriptableObject.BuildingResourceRequirementForEachLevel[tempBuildingLevel].RequiredWood <= Utilities.ConstantData.ResourceAmountWood;
            bool isMeetIronRequirement = tempBuildingDetailScriptableObject.BuildingResourceRequirementForEachLevel[tempBuildingLevel].RequiredIron <= Utilities.ConstantData.ResourceAmountIron;
            bool isMeetGoldRequirement = tempBuildingDetailScriptableObject.BuildingResourceRequirementForEachLevel[tempBuildingLevel].RequiredGold <= Utilities.ConstantData.ResourceAmountGold;

            return isMeetWoodRequirement && isMeetIronRequirement && isMeetGoldRequirement;
        }

        public void ReduceResourceForBuild(BuildingTypeEnum buildingType)
        {
            BuildingDetailScriptableObject tempBuildingDetailScriptableObject = GetBuildingData(buildingType);
            int tempBuildingLevel = Utilities.ConstantData.BuildingLevel[(int)buildingType];

            Utilities.ConstantData.ResourceAmountWood -= tempBuildingDetailScriptableObject.BuildingResourceRequirementForEachLevel[tempBuildingLevel].RequiredWood;
            Utilities.ConstantData.ResourceAmountIron -= tempBuildingDetailScriptableObject.BuildingResourceRequirementForEachLevel[tempBuildingLevel].RequiredIron;
            Utilities.ConstantData.ResourceAmountGold -= tempBuildingDetailScriptableObject.BuildingResourceRequirementForEachLevel[tempBuildingLevel].RequiredGold;
        }

        public void UpgradeBuilding(BuildingTypeEnum buildingType)
        {
            // For Blacksmith and Tavern, the new level indexes the first-time unlock flags, so
            // those arrays need an entry for every level that can be reached.
            Utilities.ConstantData.BuildingLevel[(int)buildingType] += 1;

            switch (buildingType)
            {
                case BuildingTypeEnum.Blacksmith:
                    Utilities.ConstantData.IsUnlockWeaponFirstTime[Utilities.ConstantData.BuildingLevel[(int)buildingType]] = true;
                    return;
                case BuildingTypeEnum.Tavern:
                    Utilities.ConstantData.IsUnlockCharacterFirstTime[Utilities.ConstantData.BuildingLevel[(int)buildingType]] = true;
                    return;
                default:
                    //Other building doesn't have unlocking purpose
                    break;
            }

            // Blacksmith and Tavern return inside the switch, so this achievement check runs only
            // for the other building types.
            AchievementSystem.AchievementHelper.CheckUpgradeBuilding();
        }

    }
}
