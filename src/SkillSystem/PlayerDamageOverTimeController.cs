/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
using CombatSystem;
using UnityEngine;

namespace SkillSystem
{
    public class PlayerDamageOverTimeController
    {
        public PlayerDamageOverTimeController()
        {
            
        }
    }
}
