/*
 * Drops a set of pooled damage effects at random spots around the player on each cast, and passes
 * their hits to the attached EffectOnCollideController. Everything spawns in one call with no
 * coroutine, so the LeanTween cooldown flag is the only guard against recasting.
 * UpdateSkillAttribute must run first, because both the cooldown and the spawn count come from the
 * stored SkillAttribute.
 */
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class StarFallController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] GameObject skillPrefab;
        
        EffectOnCollideController _effectOnCollideController;
        SkillAttribute _skillAttribute;
        /* COOLDOWN VARIABLE */
        int _cooldownLeanTweenId;
        bool _isOnCooldown;
        
        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // The first update after creation or after ResetVariable arms a start-up cooldown of
            // Globals.DelaySkillWorking.
            var oldSkillAttribute = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (oldSkillAttribute)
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

        void StartCooldown(float duration = -1)
        {
            // Cooldown 8 with bonus 0.25 gives 6 seconds; any duration other than -1 replaces it.
            var totalDuration = _skillAttribute.MainAttribute.Cooldown - _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) totalDuration = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(totalDuration,
                () => { _isOnCooldown = false; }).id;
        }

        void HandleSkill()
        {
            // single call method
            foreach (var spawnPosition in CombatHelper.GetRandomPositionAroundPlayer(_skillAttribute.MainAttribute.Amount, 0, ConstantData.visionRadius))
            {
                // Spawns one effect for each position CombatHelper returns for Amount, with 0 and
                // ConstantData.visionRadius as the other arguments. No Size scaling is applied to
                // these effects.
                var newMagic = MasterObjectPooler.Instance.GetObject(skillPrefab.name, spawnPosition).GetComponent<DamageEffectController>();
                // Registers this controller as the effect's owner.
                newMagic.Setup(this);
            }
            // play sfx
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerStarfall, ConstantData.player.transform);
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
            // Cancels the pending cooldown callback and clears the flag, so the next attribute
            // update arms only its start-up delay.
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
