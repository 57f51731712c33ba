/*
 * Runs a cooldown-gated skill that hits every enemy on screen at once. ExecuteSkill is ignored
 * while _isOnCooldown is set. Otherwise it starts the cooldown timer and spawns a pooled visual at
 * the player's position. It then passes every enemy inside the camera view to the
 * EffectOnCollideController, which applies the skill's configured on-hit effects. A delayed call
 * releases the visual after the serialized duration. UpdateSkillAttribute must run before
 * ExecuteSkill, because StartCooldown reads _skillAttribute; ResetVariable cancels both timers and
 * clears the attribute.
 */
using CameraSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;
using CombatSystem;
using QFSW.MOP2;

namespace MagicSystem
{
    public class AbsoluteZeroController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;
        [SerializeField]
        private float duration;
        
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private PoolableMonoBehaviour _currentSkill;
        private int _skillLeanTweenId;
        
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }
        
        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // A null attribute marks the first setup since creation or since ResetVariable. Only
            // then is the initial delay started, so later attribute updates change stats without
            // restarting the cooldown.
            var isSetup = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            
            if (isSetup)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }
        
        public void ExecuteSkill()
        {
            if (_isOnCooldown == true)
            {
                return;
            }

            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }
        
        private void StartCooldown(float duration = -1f)
        {
            // The cooldown is reduced by the player's bonus fraction: 10 s with a bonus of 0.2
            // gives 10 - 2 = 8 s. The -1 default means this computed value is used; any other
            // argument replaces it, as for the initial delay.
            var cooldownDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown());
            
            if (duration != -1f)
            {
                cooldownDuration = duration;
            }
            
            _cooldownLeanTweenId = LeanTween.delayedCall(cooldownDuration, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            var newSkill = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
            _currentSkill = newSkill.GetComponent<PoolableMonoBehaviour>();
            HandleDamage();
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerAbsoluteZero, ConstantData.player.transform);
            _skillLeanTweenId = LeanTween.delayedCall(duration, OnDurationEnd).id;
        }

        private void HandleDamage()
        {
            var allEnemy = CombatHelper.GetCurrentEnemiesList();

            foreach (var enemy in allEnemy)
            {
                // Enemies outside the camera view are skipped.
                if (CameraController.Instance.IsInsideCamera(enemy) == false)
                {
                    continue;
                }
                
                // The hit comes from the skill itself, so no bullet object is passed.
                OnHitTarget(enemy, null);
            }
        }
        
        private void OnDurationEnd()
        {
            // This guard lets ResetVariable call the method when no visual is active.
            if (_currentSkill == null)
            {
                return;
            }
            
            _currentSkill.Release();
            _currentSkill = null;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }
        
        public void ResetVariable()
        {
            // Clearing the attribute makes the next UpdateSkillAttribute start the initial delay
            // again instead of keeping the old cooldown state.
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_skillLeanTweenId);
            _isOnCooldown = false;
            OnDurationEnd();
        }
    }
}
