/*
 * Serializable core numbers of a skill: damage, size, amount, speed, cooldown and critical stats,
 * plus a flag that rules out criticals.
 */
using System;

namespace SkillSystem
{
    [Serializable]
    public struct MainAttribute
    {
        public float Damage;          
        public float SecondaryDamage; 
        public float Size;
        public int Amount; 
        public int Speed;
        public float Cooldown;
        public float CriticalRate;
        public float CriticalDamage;
        public bool IsCannotCritical;
    }
}
