/*
 * Data types for a spawn sequence. A detail struct describes an interactable structure (type,
 * amount, count, optional buffs), a buff entry pairs a stat block with a duration, and an asset
 * lists normal, special and boss spawn patterns, horde and random-area-damage events, and
 * structures.
 */
using System;
using UnityEngine;

namespace FactorySystem
{
    [System.Serializable]
    public struct InteractStructureDetail
    {
        public InteractStructureType interactStructureType;
        /// <summary>
        /// Used as the heal or experience amount, depending on the type.
        /// </summary>
        public float value;
        public int count;
        public PlayerStatBuff[] playerStatBuff;

        /// <summary>
        /// The buff array defaults to null, so only stat-buff details need to pass one.
        /// </summary>
        public InteractStructureDetail(InteractStructureType targetInteractStructureType, float targetValue,
            int targetCount, PlayerStatBuff[] targetPlayerStatBuff = null)
        {
            interactStructureType = targetInteractStructureType;
            value = targetValue;
            count = targetCount;
            playerStatBuff = targetPlayerStatBuff;
        }
    }

    [System.Serializable]
    public class PlayerStatBuff
    {
        public EntitySystem.PlayerMainStatStruct buffStat;
        /// <summary>
        /// How long the buff lasts, next to the stat block that gets added.
        /// </summary>
        public float duration;
    }

    [CreateAssetMenu(fileName = "SpawnEnemySequenceScripableObject",
        menuName = "ScriptableObjects/SpawnEnemySequenceScripableObject", order = 7)]
    // Scripable Object ทำหน้าที่ประกาศ Pattern ของเกม
    public class SpawnEnemySequenceScripableObject : ScriptableObject
    {
        [Header("Enemy")] public SpawnEnemyPatternDetailStruct[] normalEnemySpawnList;
        public SpawnEnemyPatternDetailStruct[] specialEnemySpawnList;
        public SpawnEnemyPatternDetailStruct[] bossEnemySpawnList;
        [Space]
        [Header("Event")]
        public SpawnEventSystem.HoardEventStruct[] hoardEventList;
        public SpawnEventSystem.RandomAreaDamageEventStruct[] randomAreaDamageList;
        /// <summary>
        /// Structure details for this sequence, one per kind of interactable structure.
        /// </summary>
        [Header("Structure")] public InteractStructureDetail[] structureDetailList;
    }
}
