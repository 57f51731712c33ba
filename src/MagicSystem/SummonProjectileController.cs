/*
 * Keeps a ring of Amount pooled summons parented to a reference object and, on each cast, fires
 * one projectile from every summon toward the nearest enemies. UpdateSkillAttribute rebuilds the
 * ring whenever the stored summon count differs from Amount, releasing the old summons and
 * spawning new ones evenly spaced at startDistance. ExecuteSkill follows the cooldown flow: the
 * first setup applies Globals.DelaySkillWorking, each later cast restarts a cooldown shortened by
 * the player's bonus, and a LeanTween delayed call clears _isOnCooldown. ResetVariable releases
 * the summons, removes the constraint source and cancels the cooldown, so the next update starts
 * from an empty ring.
 */
using System.Collections.Generic;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class SummonProjectileController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        /// <summary>
        /// Prefab for the summons in the ring.
        /// </summary>
        [SerializeField]
        private GameObject skillPrefab;
        
        /// <summary>
        /// Prefab for the projectiles each summon fires.
        /// </summary>
        [SerializeField]
        private GameObject spawnObjectPrefab;

        /// <summary>
        /// Distance from the ring's centre to each summon.
        /// </summary>
        [SerializeField]
        private float startDistance;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId = 0;
        private bool _isOnCooldown;
        private RefStruct _refStruct;
        /// <summary>
        /// Summons currently in the ring. Its Count is compared with Amount to decide whether to
        /// rebuild, and HandleSkill fires one projectile per entry.
        /// </summary>
        private List<PoolableMonoBehaviour> _currentSummonList = new List<PoolableMonoBehaviour>();

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            bool isFirstSetup = _skillAttribute == null;

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            
            if (isFirstSetup)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }

            // Only a change in Amount rebuilds the ring; other attribute changes leave the
            // existing summons as they are.
            if (_currentSummonList.Count != _skillAttribute.MainAttribute.Amount)
            {
                UpdateSummon();
            }
        }

        private void UpdateSummon()
        {
            // Releasing before spawning keeps old and new summons out of the same list, so Count
            // ends up equal to Amount.
            ClearSummons();
            SpawnSummons();
        }
        
        private void ClearSummons()
        {
            foreach (PoolableMonoBehaviour summon in _currentSummonList)
            {
                summon.Release();
            }
            // A fresh list replaces the old one once its summons have been returned to the pool.
            _currentSummonList = new List<PoolableMonoBehaviour>();
        }

        private void SpawnSummons()
        {
            int summonAmount = _skillAttribute.MainAttribute.Amount;
            // Integer division: 4 summons sit 90 degrees apart, but 7 gives 51, which leaves a
            // last gap of 360 - 6 * 51 = 54 degrees.
            int angleBetweenEachSummon = 360 / summonAmount;
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();
            
            for (int summonIndex = 0; summonIndex < summonAmount; summonIndex++)
            {
                GameObject summon = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, playerPosition);
                summon.transform.SetParent(_refStruct.refGameObject.transform);
                // Zeroing the local position after parenting puts the summon at the reference
                // object's origin, whatever position it was fetched at.
                summon.transform.localPosition = Vector3.zero;
                // Each summon turns by its index times the spacing, so index 2 of 4 turns 180
                // degrees; the next line then pushes it startDistance along its new up axis to
                // form the ring.
                summon.transform.rotation *= Quaternion.Euler(new Vector3(0, 0, summonIndex * angleBetweenEachSummon));
                summon.transform.position += summon.transform.up * startDistance;
                _currentSummonList.Add(summon.GetComponent<PoolableMonoBehaviour>());
            }
        }

        public void ExecuteSkill()
        {
            if (_isOnCooldown)
            {
                return;
            }
            
            _isOnCooldown = true;
            StartCooldown();

            HandleSkill();
        }

        #region Skill Logic

        private void StartCooldown(float duration = -1f)
        {
            float currentDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * 
                PlayerDataManager.Instance.GetCurrentBonusCooldown());
            
            if (duration != -1)
            {
                currentDuration = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(currentDuration, () => _isOnCooldown = false).id;
        }

        private void HandleSkill()
        {
            if (!CombatHelper.GetIsHaveEnemyInAttackRange(CombatHelper.GetPlayerPositionVector2()))
            {
                return;
            }
            
            // Asks for as many targets as Amount; the loop below reads this list by summon index.
            List<Vector2> allTargetPosition = CombatHelper.GetMultipleNearestEnemyVector2(_skillAttribute.MainAttribute.Amount);
            
            // A null result ends the cast after the cooldown has already started.
            if (allTargetPosition == null)
            {
                return;
            }

            for (int summonIndex = 0; summonIndex < _currentSummonList.Count; summonIndex++)
            {
                PoolableMonoBehaviour summon = _currentSummonList[summonIndex];
                
                // The projectile starts at the summon's world position and copies its rotation
                // before being re-aimed below.
                GameObject summonObject = MasterObjectPooler.Instance.GetObject(spawnObjectPrefab.name, summon.transform.position);
                // Reparenting under the entity holder detaches the projectile from the summon
                // ring's hierarchy.
                summonObject.transform.SetParent(ConstantData.entityHolder);
                summonObject.transform.rotation = summon.transform.rotation;
                summonObject.GetComponent<PlayerBulletController>().SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed);

                Vector2 targetPosition = allTargetPosition[summonIndex];
                // The aim is computed from the projectile's own position, so each summon fires
                // along its own line to its target.
                Quaternion rotation = CombatHelper.GetRotationToTarget(summonObject.transform.position, targetPosition);
                summonObject.transform.rotation = rotation;
            }
            
            // The sound plays once for the whole volley.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerThrowMagic, ConstantData.player.transform);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet,
            int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            
            // Releasing the summons leaves the list empty, so the next UpdateSkillAttribute sees
            // Count 0 and spawns a new ring.
            ClearSummons();
            
            _skillAttribute = null;
            
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }

        #endregion
    }
}
