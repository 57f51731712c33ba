/*
 * Asset for a permanent upgrade: its type, display name, icon, and a list of entries that each
 * carry a gold cost.
 */
using UnityEngine;

namespace ItemSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/PermanentBonusDetailScriptableObject", order = 2)]
    public class PermanentBonusDetailScriptableObject : ScriptableObject
    {
        public UpgradeTypeEnum bonusType;
        public BuildingBonusStruct[] bonusStructList;
        public string bonusName;
        public Sprite bonusIconSprite;
    }
}
