/*
 * Building hub button that adds a serialized building type to CustomizableButton; the type is read
 * through GetBuildingType.
 */
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    public class BuildingSelectable : CustomizableButton
    {
        private BuildingHubController _buildingHubController;

        [SerializeField]
        private BuildingTypeEnum buildingType;

        public BuildingTypeEnum GetBuildingType()
        {
            return buildingType;
        }

    }
}
