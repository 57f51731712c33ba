/*
 * Summons melee damage objects at random spots around the player whenever an enemy is within
 * attack range. The first UpdateSkillAttribute after creation or a reset starts an initial delay.
 * ExecuteSkill is ignored while _isOnCooldown is set, and a LeanTween delayed call clears that
 * flag. Each cast spawns Amount pooled objects, scales them by Size and passes this controller to
 * each one's DamageEffectController. Hit and leave events that reach OnHitTarget and OnTargetLeave
 * are forwarded to the EffectOnCollideController.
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
    public class SummonMeleeController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject spawnObjectPrefab;

        /// <summary>
        /// Lower bound of the random distance from the player, passed to
        /// GetRandomPositionAroundPlayer.
        /// </summary>
        [SerializeField]
        private float targetMinDistance;

        /// <summary>
        /// Upper bound of that random distance.
        /// </summary>
        [SerializeField]
        private float targetMaxDistance;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId = 0;
        private bool _isOnCooldown;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // A null attribute marks a first setup, either after creation or after ResetVariable.
            bool isFirstSetup = _skillAttribute == null;

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            
            if (isFirstSetup)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }
        
        public void ExecuteSkill()
        {
            if (_isOnCooldown)
            {
                return;
            }
            
            // The cooldown starts before HandleSkill checks for enemies, so a cast that finds no
            // enemy in range still costs a full cooldown.
            _isOnCooldown = true;
            StartCooldown();

            HandleSkill();
        }

        #region Skill Logic

        private void StartCooldown(float duration = -1f)
        {
            // With a cooldown of 5 and a bonus of 0.4, the result is 5 - 2 = 3 seconds.
            float currentDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * 
                PlayerDataManager.Instance.GetCurrentBonusCooldown());
            
            // -1 selects the computed duration; the initial delay passes its own value instead.
            if (duration != -1)
            {
                currentDuration = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(currentDuration, () => _isOnCooldown = false).id;
        }

        private void HandleSkill()
        {
            // Nothing is summoned unless an enemy is in attack range around the player's current
            // position.
            if (!CombatHelper.GetIsHaveEnemyInAttackRange(CombatHelper.GetPlayerPositionVector2()))
            {
                return;
            }
            
            foreach (var pos in CombatHelper.GetRandomPositionAroundPlayer(_skillAttribute.MainAttribute.Amount,
                targetMinDistance, targetMaxDistance))
            {
                GameObject summonObject =
                    MasterObjectPooler.Instance.GetObject(spawnObjectPrefab.name, pos);

                summonObject.GetComponent<DamageEffectController>().Setup(this, 0, true);
                // Multiplies the scale the pooled object comes back with rather than setting an
                // absolute value.
                summonObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
            }

            // The sound plays once per cast, not once per summon.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerSummonMelee, ConstantData.player.transform);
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
            // Clearing the attribute makes the next UpdateSkillAttribute take the first-setup
            // branch and restart the initial delay.
            _skillAttribute = null;
            
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }

        #endregion
    }
}
