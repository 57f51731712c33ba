/*
 * Throws a blade toward each of up to Amount nearest enemies inside the vision radius, launching
 * it from the position of the player's angle reference object. Casting uses the shared pattern:
 * ExecuteSkill sets a cooldown flag and a LeanTween delayed call clears it. The first cast after
 * pickup is held back by Globals.DelaySkillWorking. Blade hits are forwarded through OnHitTarget
 * and OnTargetLeave to the EffectOnCollideController. ResetVariable cancels the cooldown and
 * clears the attribute.
 */
using System.Collections.Generic;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class DeathBladeController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;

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
            // Null means the skill is new or was reset, which triggers the pickup delay below.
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
            // For example, a base of 3 with a bonus of 0.2 gives 3 - 0.6 = 2.4 seconds; a duration
            // other than -1 overrides it.
            float actualSkillCooldown = _skillAttribute.MainAttribute.Cooldown -
                                        _skillAttribute.MainAttribute.Cooldown *
                                        PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) actualSkillCooldown = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(actualSkillCooldown, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            // The nearest-enemy query picks the targets; those beyond the vision radius are
            // dropped below, so fewer blades than Amount may fire.
            List<Vector2> enemiesPosition =
                CombatHelper.GetMultipleNearestEnemyVector2(_skillAttribute.MainAttribute.Amount);

            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();
            
            foreach (Vector2 enemyPosition in enemiesPosition)
            {
                if (Vector2.Distance(enemyPosition, CombatHelper.GetPlayerPositionVector2()) >
                    ConstantData.visionRadius)
                    continue;

                Vector2 moveDirection = enemyPosition;
                // The aim is computed from the player's position, while the blade is then placed
                // at the angle reference object's position.
                Quaternion newRotation = CombatHelper.GetRotationToTarget(playerPosition, moveDirection);
                var bullet = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());

                // Speed comes from the attribute; the third argument is fixed at 5.
                bullet.GetComponent<PlayerBulletController>().SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f);
                bullet.transform.position = ConstantData.playerAngleRefGameObject.transform.position;
                bullet.transform.rotation = newRotation;
                // Size acts as a scale factor, so 1.5 enlarges the blade's current scale by half
                // on each axis.
                bullet.transform.localScale *= _skillAttribute.MainAttribute.Size;
            }
            
            // The sound plays once per cast, even when no blade was fired.
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerWindSpinMagic, ConstantData.player.transform);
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
