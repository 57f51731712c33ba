/*
 * Asset mapping the global total corruption level to a reward value and its description.
 */
using UnityEngine;

namespace ItemSystem.CorruptionSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/Corruption/CorruptionRewardScriptableObject", order = 1)]
    public class CorruptionRewardScriptableObject : ScriptableObject
    {
        [SerializeField]
        private float[] corruptionRewards;
        [SerializeField]
        private string[] corruptionRewardDescriptions;

        public int GetTotalRewardLevel()
        {
            // Valid levels run from 0 to this count minus 1.
            return corruptionRewards.Length;
        }

        public float GetCurrentReward()
        {
            // ConstantData.CorruptionTotalLevel indexes both arrays, so they need matching
            // lengths.
            return corruptionRewards[Utilities.ConstantData.CorruptionTotalLevel];
        }

        public string GetCurrentDescription()
        {
            return corruptionRewardDescriptions[Utilities.ConstantData.CorruptionTotalLevel];
        }
        
    }

}
