/*
 * An editor-made asset describing a player character for menus: name, sprite, idle clip, cost,
 * required building level and passive, active and summary texts. The text fields show as
 * multi-line boxes in the inspector.
 */
using UnityEngine;

namespace MenuSystem.Bestiary.PlayerCharacter
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Bestiary Data", menuName = "ScriptableObjects/Bestiary/PlayerCharacterData", order = 0)]
    public class PlayerCharacterData : ScriptableObject
    {
        public string characterName;
        public Sprite characterSprite;
        public AnimationClip characterAnimationIdleClip;
        public int characterCost;
        public int characterBuildingLevelRequirement;
        [TextArea] public string characterPassiveDescription;
        [TextArea] public string characterActiveDescription;
        [TextArea] public string characterSummaryDescription;
    }
}
