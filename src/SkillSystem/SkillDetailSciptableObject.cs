/*
 * Asset describing one skill: its type, the skill types needed to unlock it, a list of attribute
 * sets, and its icon, cost and building requirement.
 */
using UnityEngine;

namespace SkillSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/SkillDetailScriptableObject", order = 5)]
    public class SkillDetailSciptableObject : ScriptableObject
    {
        public SkillTypeEnum SkillTypeEnum;
        public SkillTypeEnum[] SkillUnlockRequireList;
        public SkillAttribute[] SkillAttributeList;
        public Sprite itemIcon;
        public int itemCost;
        public int buildingUnlockRequirement;
    }
}
