/*
 * Serializable block of an enemy's health, move speed and damage, with a copy constructor that
 * copies each field.
 */
using UnityEngine;

namespace EntitySystem
{
    [System.Serializable]
    public struct EnemyStatStruct
    {
        public float health;
        public float moveSpeed;
        public float damage;

        public EnemyStatStruct(EnemyStatStruct targetStatStruct)
        {
            health = targetStatStruct.health;
            moveSpeed = targetStatStruct.moveSpeed;
            damage = targetStatStruct.damage;
        }
    }
}
