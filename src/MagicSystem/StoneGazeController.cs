/*
 * Spawns one pooled damage effect at the player on each cast, scaled by the skill's Size, and
 * passes its hits to the attached EffectOnCollideController. UpdateSkillAttribute must run before
 * the first cast, since both the cooldown and the size read the stored SkillAttribute. A LeanTween
 * delayed call clears the cooldown flag.
 */
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class StoneGazeController : MonoBehaviour, IPlayerSkill, IBulletOwner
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
            // Null before the first update and after ResetVariable; in that case a start-up
            // cooldown of Globals.DelaySkillWorking is armed instead of the normal one.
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
            // The cooldown flag is the only guard against recasting. It is set before the spawn,
            // so the timer runs from cast time.
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }

        void StartCooldown(float duration = -1)
        {
            // Cooldown 4 with bonus 0.25 gives 3 seconds; any duration other than -1 overrides it.
            var totalDuration = _skillAttribute.MainAttribute.Cooldown - _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) totalDuration = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(totalDuration,
                () => { _isOnCooldown = false; }).id;
        }

        void HandleSkill()
        {
            var newMagic = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2()).GetComponent<DamageEffectController>();
            // Registers this controller as the effect's owner before the size is applied.
            newMagic.Setup(this);
            // update size
            newMagic.transform.localScale *= _skillAttribute.MainAttribute.Size;
            // play sfx
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerStoneGaze, ConstantData.player.transform);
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
            // Clearing the attribute makes the next update arm the start-up delay. The pending
            // cooldown callback is cancelled, so it cannot clear the flag later.
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
