/*
 * Turns an enemy into a contact bomb. Setup stores the prefabs and numbers from enemy data.
 * StartExplosionSequence shows a scaled warning indicator and schedules a LeanTween delayed call,
 * and that call spawns the explosion object, then releases the indicator and the enemy back to the
 * pool. The tween id and the indicator are the shared state: StopExplosion clears both, and
 * OnDisabled also wipes the settings so HaveExplosion reports false until the next Setup.
 */
using AudioSystem;
using QFSW.MOP2;
using Utilities;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using UnityEngine;

namespace EnemiesSystem
{
    public class EnemyExplosionBehavior : MonoBehaviour
    {
        private GameObject _indicatorPrefabs;
        private GameObject _explosionPrefab;
        private float _explosionChargeTime;
        private float _explosionSize;
        private float _explosionDamage;

        /// <summary>
        /// Id of the pending detonation call; LeanTween.descr on it returns non-null while the
        /// countdown is running.
        /// </summary>
        private int _explosionSequenceTweenId;

        private GameObject _currentIndicator;

        public void Setup(GameObject indicatorPrefabs, GameObject explosionPrefab, float explosionChargeTime, float explosionSize, float explosionDamage)
        {
            _indicatorPrefabs = indicatorPrefabs;
            _explosionPrefab = explosionPrefab;
            _explosionChargeTime = explosionChargeTime;
            _explosionSize = explosionSize;
            _explosionDamage = explosionDamage;
        }

        public void StartExplosionSequence()
        {
            // A second trigger during the countdown is ignored, so repeated touches neither
            // restart nor stack the charge.
            if (LeanTween.descr(_explosionSequenceTweenId) != null)
            {
                return;
            }

            StopExplosion();
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesStartExplodingSequence, gameObject.transform);

            _currentIndicator =
                MasterObjectPoolerHelper.GetNewObject(_indicatorPrefabs.name, transform.position);
            
            _currentIndicator.transform.SetParent(gameObject.transform);
            // The indicator is scaled to explosionSize on both axes, the same scale later given to
            // the explosion object.
            _currentIndicator.transform.localScale =_explosionSize * Vector2.one;
            _currentIndicator.GetComponent<CombatSystem.CombatIndicatorController>().SetupIndicator(_explosionChargeTime, false);

            // Fires 0.01 s after the charge time given to the indicator. The enemy is released
            // here directly rather than through the Dead state, so this path gives no drops, kill
            // count or parasite spawn.
            _explosionSequenceTweenId = LeanTween.delayedCall(_explosionChargeTime + 0.01f, () =>
            {
                GameObject tmpGameObject = MasterObjectPooler.Instance.GetObject(_explosionPrefab.name);
                SingletonMonoBehaviour<MaterialManager>.Instance.SpawnParticleEffect(ParticleEnum.EnemyExplosion, gameObject.transform.position);

                tmpGameObject.transform.SetParent(ConstantData.entityHolder);
                tmpGameObject.transform.position = gameObject.transform.position;
                tmpGameObject.GetComponent<EnemyExplosionObjectController>().Setup(_explosionSize * Vector2.one, _explosionDamage);

                _currentIndicator.GetComponent<PoolableMonoBehaviour>().Release();
                _currentIndicator = null;
                FactorySystem.FactoryController.instance.RemoveEnemyFromListOnRelease(gameObject);

                GetComponent<PoolableMonoBehaviour>().Release();
                SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxEnemiesExplosion, gameObject.transform);
            }).id;
        }

        private void StopExplosion()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_explosionSequenceTweenId);

            if (_currentIndicator != null)
            {
                _currentIndicator.GetComponent<PoolableMonoBehaviour>().Release();
                _currentIndicator = null;
            }
        }

        private void ResetVariable()
        {
            _indicatorPrefabs = null;
            _explosionPrefab = null;
            _explosionChargeTime = 0;
            _explosionSize = 0;
            _explosionDamage = 0;
        }

        public bool HaveExplosion()
        {
            // Zero explosion damage marks an enemy without an explosion; any nonzero value, even a
            // negative one, counts as having one.
            return _explosionDamage != 0;
        }

        public void OnDisabled()
        {
            StopExplosion();
            ResetVariable();
        }
    }
}
