using UnityEngine;

namespace ItemSystem
{
    /// <summary>
    /// Detail asset of the OnKillIncreaseDamage bonus. Its tiers give the damage increase; a kill
    /// grants it with increaseChance percent, for duration seconds.
    /// </summary>
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/TemporaryBonusDetailScriptableObject/OnKillIncreaseDamageChance", order = 3)]
    public class OnKillIncreaseDamageChance : TemporaryBonusDetailScriptableObject
    {
        public float increaseChance;
        public float duration;
    }
}
