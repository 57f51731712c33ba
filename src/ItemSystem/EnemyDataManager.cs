/*
 * Singleton lookup from an enemy enum to its data asset. The dictionary is filled in Start from
 * the inspector array, so lookups made before Start find nothing.
 */
using System.Collections.Generic;
using EnemiesSystem;
using UnityEngine;

namespace ItemSystem
{
    public class EnemyDataManager : MonoBehaviour
    {
        public static EnemyDataManager Instance;
        
        [SerializeField] private EnemyDataScriptableObject[] enemyDataScriptableObjects;

        private readonly Dictionary<EnemyEntityEnum, EnemyDataScriptableObject> _enemyDataScriptableObjects = new Dictionary<EnemyEntityEnum, EnemyDataScriptableObject>();

        private void Awake()
        {
            // DestroyImmediate removes the duplicate component at once, and the return skips the
            // assignment.
            if (Instance != null && Instance != this)
            {
                // Destroy duplicate
                DestroyImmediate(this);
                return;
            }
            else
            {
                // Set instance
                Instance = this;
            }
        }

        private void Start()
        {
            foreach (var SO in enemyDataScriptableObjects)
            {
                // Dictionary.Add throws on a repeated enum, so each enemy enum may appear only
                // once in the array.
                _enemyDataScriptableObjects.Add(SO.enemyEntityEnum, SO);
            }
        }

        /// <summary>
        /// Logs an error and returns null when the enum has no asset, so callers must handle null.
        /// </summary>
        public EnemyDataScriptableObject GetEnemyData(EnemyEntityEnum enemyEntityEnum)
        {
            if (_enemyDataScriptableObjects.ContainsKey(enemyEntityEnum))
            {
                return _enemyDataScriptableObjects[enemyEntityEnum];
            }

            Debug.LogError($"{enemyEntityEnum.ToString()} data not found, add data in EnemyDataManager", this);
            return null;
        }
    }
}
