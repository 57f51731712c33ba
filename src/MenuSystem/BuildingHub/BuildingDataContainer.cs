/*
 * Inspector-editable asset that gathers building detail assets into one array, creatable from the
 * Unity asset menu.
 */
using UnityEngine;

namespace MenuSystem.BuildingHub
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/BuildingData/BuildingDetailContainer", order = 1)]
    public class BuildingDataContainer: ScriptableObject
    {
        public BuildingDetailScriptableObject[] dataList;
    }
}
