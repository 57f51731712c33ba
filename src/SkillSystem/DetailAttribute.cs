using System;
using UnityEngine;

namespace SkillSystem
{
    /// <summary>
    /// Serializable so per-level text can be set in the Inspector.
    /// </summary>
    [Serializable]
    public struct DetailAttribute
    {
        public SkillLevelEnum SkillLevel;
        public string Name; // used Tooltip's display
        [TextArea] public string description; // used in level up choice list
        
        // skill level require to unlock this level of skill  
        public SkillLevelEnum levelUnlockRequire;
    }
}
