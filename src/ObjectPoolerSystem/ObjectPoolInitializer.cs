/*
 * Fills the MasterObjectPooler on this GameObject with pools. The serialized player, enemy,
 * bullet, effect, object, audio, magic and item-drop arrays are added in Awake, then two
 * Addressables groups are loaded in sequence. Weapon pools load by the label indexed by
 * ConstantData.StartWeapon. Only when that finishes do the boss pools load by the label indexed by
 * ConstantData.StageIndex, and only then does IsCompleteSetup turn true, which GameStateController
 * waits on before starting gameplay.
 */
using System.Collections.Generic;
using QFSW.MOP2;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Utilities;

namespace ObjectPoolerSystem
{
    [RequireComponent(typeof(MasterObjectPooler))]
    public class ObjectPoolInitializer : MonoBehaviour
    {
        [SerializeField] private AssetLabelReference[] bossLabel;
        [SerializeField] private AssetLabelReference[] weaponLabel;

        private MasterObjectPooler _masterObjectPooler;

        /// <summary>
        /// Stays false until the Completed handler of the boss load runs.
        /// </summary>
        private bool _isCompleteSetup = false;

        public bool IsCompleteSetup => _isCompleteSetup;

        [SerializeField] private ObjectPool[] playerPools;
        [SerializeField] private ObjectPool[] commonEnemyPools;

        private ObjectPool[] _weaponPools;

        private ObjectPool[] _bossPools;

        private AsyncOperationHandle<IList<ObjectPool>>
            _opHandleBosses;

        private AsyncOperationHandle<IList<ObjectPool>>
            _opHandleWeapon;
        
        [SerializeField] private ObjectPool[] bulletPools;
        [SerializeField] private ObjectPool[] magicPools;
        [SerializeField] private ObjectPool[] effectPools;
        [SerializeField] private ObjectPool[] objectPools;
        [SerializeField] private ObjectPool[] audioPools;
        [SerializeField] private ObjectPool[] itemDropPools;

        private void Awake()
        {
            _masterObjectPooler = GetComponent<MasterObjectPooler>();
            SetupPools();
        }

        private void SetupPools()
        {
            if (_masterObjectPooler == null)
            {
                return;
            }

            AddPool(playerPools);
            AddPool(commonEnemyPools);
            AddPool(bulletPools);
            AddPool(effectPools);
            AddPool(objectPools);
            AddPool(audioPools);
            AddPool(magicPools);
            AddPool(itemDropPools);
            
            ListEnemyChapter();
        }

        private void ListEnemyChapter()
        {
            // weaponLabel needs an entry at the index of every StartWeapon value, and bossLabel
            // needs one for every stage index.
            AssetLabelReference enemyLabel = weaponLabel[(int)ConstantData.StartWeapon];
        
            Debug.LogError(enemyLabel.labelString);
        
            _opHandleWeapon = Addressables.LoadAssetsAsync<ObjectPool>(enemyLabel, null);
        
            _opHandleWeapon.Completed += (objects) =>
            {
                _weaponPools = objects.Result.ToArray();
                AddPool(_weaponPools);
                
                // Starting the boss load from this callback keeps the two loads strictly in order.
                ListBossChapter();
            };
        }

        private void ListBossChapter()
        {
            AssetLabelReference bossEnemyLabel = bossLabel[ConstantData.StageIndex];
        
            Debug.LogError(bossEnemyLabel.labelString);
        
            _opHandleBosses = Addressables.LoadAssetsAsync<ObjectPool>(bossEnemyLabel, null);
        
            _opHandleBosses.Completed += (objects) =>
            {
                _bossPools = objects.Result.ToArray();
                AddPool(_bossPools);
                _isCompleteSetup = true;
            };
        }

        private void AddPool(ObjectPool[] currentObjectPoolList)
        {
            foreach (var template in currentObjectPoolList)
            {
                _masterObjectPooler.AddPool(template.GetTemplateName(), template);
            }
        }

        /// <summary>
        /// Releases both load handles when this object is destroyed, which happens when
        /// GameStateController releases the instantiated master pool.
        /// </summary>
        private void OnDestroy()
        {
            Addressables.Release(_opHandleWeapon);
            Addressables.Release(_opHandleBosses);
        }
    }
}
