/*
 * Keeps a ring of pooled knives orbiting the player, which deal damage through collision.
 * UpdateSkillAttribute stores the attribute and, during gameplay, rebuilds the ring when the knife
 * count differs from Amount. Update spins the reference object that parents the knives every frame
 * while a player exists and the skill level entry at index 4 is nonzero. _isUpdating blocks
 * rotation and stops a second rebuild from starting while one runs.
 */
using System.Collections.Generic;
using AudioSystem;
using CombatSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace WeaponSystem
{
    public class KnifeAttackController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject knifeGameObject;
        [SerializeField] private float knifeDistance;
        /// <summary>
        /// Degrees per second per unit of Speed: a Speed of 2 turns the ring 30 degrees each
        /// second.
        /// </summary>
        [SerializeField] private float baseRotateAngle = 15;
        private EffectOnCollideController _effectOnCollideController;
        private RefStruct _refStruct;
        private bool _isUpdating;
        private SkillAttribute _skillAttribute;
        [SerializeField] private List<GameObject> _currentKnifeList = new List<GameObject>();

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            CheckUpdateOrbit();
        }

        private void CheckUpdateOrbit()
        {
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }
            if (_skillAttribute == null)
            {
                return;
            }
            if (_isUpdating)
            {
                return;
            }

            // The ring is rebuilt only when the count changes, so an upgrade that keeps Amount the
            // same keeps the existing knives.
            if (_currentKnifeList.Count != _skillAttribute.MainAttribute.Amount)
            {
                _isUpdating = true;
                UpdateOrbit();
            }
        }

        /// <summary>
        /// Left empty; the knives act through the per-frame orbit and their collisions.
        /// </summary>
        public void ExecuteSkill()
        {
            
        }

        private void Update()
        {
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }
            if (CombatHelper.GetIsHavePlayer() && ConstantData.OwnSkillLevels[4] != 0)
            {
                HandleOrbit();
            }
        }

        private void UpdateOrbit()
        {
            ClearOldOrbit();
            
            var amount = _skillAttribute.MainAttribute.Amount;
            // Integer spacing in degrees: Amount 3 places knives 120 degrees apart, and Amount 4
            // places them 90 degrees apart.
            var angleDifference = 360 / amount;

            for (var i = 0; i < amount; i++)
            {
                var weapon = MasterObjectPooler.Instance.GetObject(knifeGameObject.name);
                weapon.transform.SetParent(_refStruct.refGameObject.transform);
                weapon.transform.localPosition = Vector3.zero;
                // The rotation is set before Translate, which works in the knife's own space, so
                // each knife is pushed out along its own angle.
                weapon.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleDifference * i));
                weapon.transform.Translate(transform.up * knifeDistance);

                weapon.GetComponent<DamageEffectController>().Setup(this, 0);
                _currentKnifeList.Add(weapon);
            }
            
            _isUpdating = false;
        }

        public void ClearOldOrbit()
        {
            foreach (var knife in _currentKnifeList)
            {
                // The dust effect is spawned only when no player exists.
                if (!CombatHelper.GetIsHavePlayer())
                {
                    MaterialManager.Instance.SpawnParticleEffect(ParticleEnum.Dust, knife.transform.position);
                }
                knife.GetComponent<PoolableMonoBehaviour>().Release();
            }
            // A new list replaces the old one, so released knives are no longer tracked.
            _currentKnifeList = new List<GameObject>();
        }
        
        public void HandleOrbit()
        {
            if (_isUpdating)
            {
                return;
            }
            // Rotating the shared parent moves all knives together around the player.
            _refStruct.refGameObject.transform.Rotate(0f, 0f,
                baseRotateAngle * _skillAttribute.MainAttribute.Speed * Time.deltaTime);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerShootsKnife, ConstantData.player.transform);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }
        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            _skillAttribute = null;
            // Returns every knife to the pool, so the next UpdateSkillAttribute during gameplay
            // builds a new ring.
            ClearOldOrbit();
        }
    }
}
