/*
 * Fires a beam from the player toward each of up to Amount nearest enemies within the vision
 * radius. When several prefabs are set, it picks the beam prefab by the current level of one owned
 * skill. Cooldown works as in the other skill controllers: a flag is set on cast and cleared by a
 * LeanTween delayed call, whose length comes from the attribute and the player's cooldown bonus.
 * Damage from each beam is reported back through OnHitTarget and OnTargetLeave to the
 * EffectOnCollideController on this object.
 */
using System.Collections.Generic;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class BeamShotController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        /// <summary>
        /// One prefab per skill level when more than one is assigned; otherwise index 0 is used.
        /// </summary>
        [SerializeField] private GameObject[] skillPrefab;
        /// <summary>
        /// World-space distance along the beam's up axis by which each beam is pushed out from the
        /// player after it is rotated.
        /// </summary>
        [SerializeField] private float startDistance;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;

        // Cooldown
        private bool _isOnCooldown;

        // Awake is called when the script instance is being loaded
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // No attribute yet means a first pickup, so the first cast waits for
            // Globals.DelaySkillWorking.
            bool isFirstLevel = _skillAttribute == null;

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            // Handle on first time get this weapon
            if (isFirstLevel)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }

        public void ExecuteSkill()
        {
            if (_isOnCooldown) return;

            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }

        private void StartCooldown(float duration = -1)
        {
            // For example, a base of 5 with a bonus of 0.1 gives 5 - 0.5 = 4.5 seconds; any
            // duration other than -1 replaces it.
            float actualSkillCooldown = _skillAttribute.MainAttribute.Cooldown -
                                        _skillAttribute.MainAttribute.Cooldown *
                                        PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) actualSkillCooldown = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(actualSkillCooldown, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();

            List<Vector2> enemiesPosition =
                CombatHelper.GetMultipleNearestEnemyVector2(_skillAttribute.MainAttribute.Amount);

            string spawnedObjectName = skillPrefab[0].name;
            if (skillPrefab.Length > 1)
            {
                int skillId = 38;
                // Levels start at 1, so level 1 picks skillPrefab[0] and level 3 picks
                // skillPrefab[2].
                int currentSkillLevel = (int)ConstantData.OwnSkillLevels[skillId] - 1;
                spawnedObjectName = skillPrefab[currentSkillLevel].name;
            }

            foreach (Vector2 enemyPosition in enemiesPosition)
            {
                // Targets farther away than the vision radius get no beam.
                if (Vector2.Distance(enemyPosition, CombatHelper.GetPlayerPositionVector2()) >
                    ConstantData.visionRadius)
                    continue;
                
                Vector2 moveDirection = enemyPosition;
                Quaternion newRotation = CombatHelper.GetRotationToTarget(playerPosition, moveDirection);
                var currentBullet = MasterObjectPoolerHelper.GetNewObject(spawnedObjectName, CombatHelper.GetPlayerPositionVector2());
                // GetComponentInChildren also searches the root, so the DamageEffectController can
                // sit on the prefab itself or on one of its children.
                currentBullet.GetComponentInChildren<DamageEffectController>().Setup(this);
                currentBullet.transform.rotation = newRotation;
                // Rotating first makes transform.up point at the target, so this translation
                // pushes the beam startDistance toward it.
                currentBullet.transform.Translate(currentBullet.transform.up * startDistance, Space.World);
            }
            
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerThrowMagic, ConstantData.player.transform);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, damageIndex: 0);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
