/*
 * An editor-made asset holding the list of player character data assets.
 */
using UnityEngine;

namespace MenuSystem.Bestiary.PlayerCharacter
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Bestiary Data", menuName = "ScriptableObjects/Bestiary/PlayerCharacterDataContainer", order = 0)]
    public class PlayerCharacterDataContainer : ScriptableObject
    {
        public PlayerCharacterData[] dataList;
    }
}
