/*
 * Casts a burst skill that fires rings of pooled projectiles from the player's position over
 * several timed rounds, and passes their hits to the attached EffectOnCollideController.
 * UpdateSkillAttribute must run before ExecuteSkill, since the cooldown and the burst both read
 * the stored SkillAttribute. ExecuteSkill starts the cooldown timer at cast time and runs
 * HandleSkill as a coroutine. The _skillCoroutine and _isOnCooldown fields together block a second
 * burst while one is running or cooling down. ResetVariable stops the burst and cancels the timer,
 * so the next attribute update starts fresh.
 */
using System.Collections;
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using UnityEngine.Animations;
using Utilities;

namespace MagicSystem
{
    public class ShardController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] GameObject skillPrefab;
        [SerializeField] int projectileCount;
        [SerializeField] float delayBetweenRound;
        [SerializeField] float delayBetweenPattern;
        /// <summary>
        /// Read at indices 0 and 1 only, one rotation offset per pattern, so it needs at least two
        /// entries.
        /// </summary>
        [SerializeField] float[] anglePattern;
        
        EffectOnCollideController _effectOnCollideController;
        SkillAttribute _skillAttribute;
        /* COOLDOWN VARIABLE */
        int _cooldownLeanTweenId;
        bool _isOnCooldown;
        Coroutine _skillCoroutine;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }
        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // True only on the first update after creation or after ResetVariable; that case arms
            // a start-up cooldown of Globals.DelaySkillWorking instead of the normal one.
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
            // Either guard returns early: a burst still in progress, or a cooldown timer that has
            // not fired yet. The cooldown is measured from cast time, so a long burst can outlast
            // it, and then the coroutine check holds back the next cast.
            if (_skillCoroutine != null) return;
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            _skillCoroutine = StartCoroutine(HandleSkill());
        }

        void StartCooldown(float duration = -1)
        {
            // The normal cooldown is reduced by the player's bonus fraction: Cooldown 10 with
            // bonus 0.2 gives 10 - 2 = 8 seconds. Any passed duration other than -1 replaces it;
            // -1 is the marker for using the computed value.
            var totalDuration = _skillAttribute.MainAttribute.Cooldown - _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) totalDuration = duration;

            // Keeps the tween id so ResetVariable can cancel the pending callback that clears
            // _isOnCooldown.
            _cooldownLeanTweenId = LeanTween.delayedCall(totalDuration,
                () => { _isOnCooldown = false; }).id;
        }

        IEnumerator HandleSkill()
        {
            // Spaces the ring evenly: projectileCount 8 gives 45 degrees between shots.
            var anglePerProjectile = 360f / projectileCount;
            for (int roundIndex = 0; roundIndex < _skillAttribute.MainAttribute.Amount; roundIndex++)
            {
                // play sfx
                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerThrowMagic, ConstantData.player.transform);
                for (int patternIndex = 0; patternIndex < 2; patternIndex++)
                {
                    var anglePatternValue = anglePattern[patternIndex];
                    // Read once per pattern, so the second pattern fires from wherever the player
                    // has moved to during delayBetweenPattern.
                    var position = CombatHelper.GetPlayerPositionVector2();
                    
                    
                    for (int projectileIndex = 0; projectileIndex < projectileCount; projectileIndex++)
                    {
                        var newMagic = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, position);
                        var currentController = newMagic.GetComponent<BulletSystem.PlayerBulletController>();
                        currentController.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5, null);
                        
                        newMagic.transform.position = position;
                        // Each shot's angle is the pattern offset plus its slot angle. With
                        // offsets 0 and 22.5 and 8 shots, the second pattern fills the gaps left
                        // by the first.
                        newMagic.transform.rotation = Quaternion.Euler(new Vector3(0,0,anglePatternValue + anglePerProjectile * projectileIndex));
                        // update size
                        newMagic.transform.localScale *= _skillAttribute.MainAttribute.Size;
                    }
                    yield return new WaitForSeconds(delayBetweenPattern);
                }
                yield return new WaitForSeconds(delayBetweenRound);
            }
            // Clearing the handle lets ExecuteSkill start a new burst once the cooldown has also
            // ended.
            _skillCoroutine = null;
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
            // Stops a running burst first, so it cannot keep reading _skillAttribute after that
            // field is set to null below.
            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
                _skillCoroutine = null;
            }
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
