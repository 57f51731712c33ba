/*
 * Keeps a single shared instance that holds two invert materials and a list of particle effect
 * prefabs. Start adds the prefabs in a fixed order: dust, shield hit, rock, player hit and enemy
 * explosion. SpawnParticleEffect uses the ParticleEnum value minus one as the list index, so value
 * 1 selects the first prefab added. It spawns a pooled copy by prefab name, so each prefab's name
 * has to match a pool name. Spawning before Start has filled the list goes out of range.
 */
using System.Collections.Generic;
using SkillSystem;
using UnityEngine;

namespace Utilities
{
    public class MaterialManager : SingletonMonoBehaviour<MaterialManager>
    {
        [SerializeField]
        private Material invertMaterial;
        
        [SerializeField]
        private Material cubismInvertMaterial;

        private List<GameObject> _particleList = new List<GameObject>();
        
        [SerializeField]
        private GameObject rockEffectPrefab;
        
        [SerializeField]
        private GameObject dustEffectPrefab;
        
        [SerializeField]
        private GameObject shieldHitEffectPrefab;

        [SerializeField]
        private GameObject playerGetHitEffectPrefab;
        
        [SerializeField]
        private GameObject enemyExplosionParticle;

        private void Start() {
            _particleList.Add(dustEffectPrefab);
            _particleList.Add(shieldHitEffectPrefab);
            _particleList.Add(rockEffectPrefab);
            _particleList.Add(playerGetHitEffectPrefab);
            _particleList.Add(enemyExplosionParticle);
        }

        public Material GetInvertedMaterial() {
            return invertMaterial;
        }
        
        public Material GetCubismInvertedMaterial() {
            return cubismInvertMaterial;
        }

        public void SpawnParticleEffect(ParticleEnum particleEnum, Vector2 position) {
            // Example: a ParticleEnum whose integer value is 3 selects index 2, the rock effect
            // prefab.
            var damageEffect = MasterObjectPoolerHelper.GetNewObject(_particleList[(int)particleEnum - 1].name, position);
           
            transform.position = position;
            damageEffect.GetComponent<DamageEffectController>().OnEndAnimation();
        }
    }
}
