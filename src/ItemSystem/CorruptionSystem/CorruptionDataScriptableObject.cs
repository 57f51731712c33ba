/*
 * Asset holding one corruption type's per-level values and descriptions. The active level is read
 * from ConstantData.CorruptionLevels, indexed by the type's enum value.
 */
using UnityEngine;

namespace ItemSystem.CorruptionSystem
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/Corruption/CorruptionDataScriptableObject", order = 0)]
    public class CorruptionDataScriptableObject : ScriptableObject
    {
        public CorruptionTypeEnum         CorruptionType;

        public float[] CorruptionValues;

        [TextArea]
        public string[] CorruptionDescription;
        
        public float GetCurrentCorruptionValue()
        {
            var corruptionLevel = Utilities.ConstantData.CorruptionLevels[(int)CorruptionType];

            // The level must be between 0 and CorruptionValues.Length - 1.
            return CorruptionValues[corruptionLevel];
        }

        public string GetCorruptionDescription()
        {
            var corruptionLevel = Utilities.ConstantData.CorruptionLevels[(int)CorruptionType];
            
            // CorruptionDescription must have at least as many entries as the highest level used.
            return CorruptionDescription[corruptionLevel];
        }

        public int GetMaxCorruptionLevel()
        {
            // Returns the entry count, which is one more than the highest indexable level.
            return CorruptionValues.Length;
        }
    }
}
