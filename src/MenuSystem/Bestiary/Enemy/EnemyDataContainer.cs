/*
 * An editor-made asset listing the enemy data assets; the bestiary builds its buttons in this
 * array's order.
 */
using EnemiesSystem;
using UnityEngine;

namespace MenuSystem.Bestiary.Enemy
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Bestiary Data", menuName = "ScriptableObjects/Bestiary/EnemyDataContainer", order = 0)]
    public class EnemyDataContainer : ScriptableObject
    {
        public EnemyDataScriptableObject[] dataList;
    }
}
