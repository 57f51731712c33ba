/*
 * Serializable block of the player's eight main stats. It has a copy constructor and an addition
 * operator, so two blocks can be combined field by field.
 */
using UnityEngine;

namespace EntitySystem
{
    [System.Serializable]
    public struct PlayerMainStatStruct
    {
        public float health;
        public float defense;
        public float moveSpeed;
        public float growth;
        public float damage;
        public float criticalRate;
        public float criticalPower;
        public float dropRate;

        /// <summary>
        /// Copies all eight fields from the given block.
        /// </summary>
        public PlayerMainStatStruct(PlayerMainStatStruct targetStatStruct)
        {
            health = targetStatStruct.health;
            defense = targetStatStruct.defense;
            moveSpeed = targetStatStruct.moveSpeed;
            growth = targetStatStruct.growth;
            damage = targetStatStruct.damage;
            criticalRate = targetStatStruct.criticalRate;
            criticalPower = targetStatStruct.criticalPower;
            dropRate = targetStatStruct.dropRate;
        }

        /// <summary>
        /// Each field is summed on its own with no clamping. Example: damage 10 + 5 = 15 and
        /// criticalRate 0.1 + 0.05 = 0.15; negative fields subtract.
        /// </summary>
        public static PlayerMainStatStruct operator +(PlayerMainStatStruct a, PlayerMainStatStruct b)
        {
            return new PlayerMainStatStruct
            {
                health = a.health + b.health,
                defense = a.defense + b.defense,
                moveSpeed = a.moveSpeed + b.moveSpeed,
                growth = a.growth + b.growth,
                damage = a.damage + b.damage,
                criticalRate = a.criticalRate + b.criticalRate,
                criticalPower = a.criticalPower + b.criticalPower,
                dropRate = a.dropRate + b.dropRate
            };
        }
    }
}
