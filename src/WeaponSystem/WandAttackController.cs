/*
 * Player wand skill. Off cooldown, it places a damage effect directly on each of up to Amount
 * nearest enemies within the vision radius, then plays a cast sound. The first attribute update
 * starts a startup delay, and ResetVariable returns the skill to that first-use state. Hits
 * reported by the effects are forwarded to EffectOnCollideController. WeaponAttribute pairs a main
 * and an additional attribute.
 */
using CombatSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using SkillSystem;
using PlayerSystem;
using AudioSystem;

namespace WeaponSystem
{
    public class WandAttackController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject attackPrefab;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }
        
        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // A null attribute marks first use and starts the Globals.DelaySkillWorking delay
            // instead of allowing an immediate cast.
            var isInitialize = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (isInitialize)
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
            // With a 2 s base cooldown and a 0.25 bonus this gives 1.5 s. Any duration other than
            // -1 replaces the computed value.
            var cooldown = _skillAttribute.MainAttribute.Cooldown -
                           _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) cooldown = duration;
            _cooldownLeanTweenId = LeanTween.delayedCall(cooldown, () =>
            {
                _isOnCooldown = false;
            }).id;
        }

        private void HandleSkill()
        {
            var nearestEnemyVector2Array = CombatHelper.GetMultipleNearestEnemyVector2(_skillAttribute.MainAttribute.Amount);
            var currentPosition = CombatHelper.GetPlayerPositionVector2();
            foreach (var position in nearestEnemyVector2Array)
            {
                // An out-of-range position ends the whole cast with return, so later positions get
                // no effect and the sound is skipped. With no enemies at all, the loop is empty
                // and the sound still plays.
                if (Vector2.Distance(position, currentPosition) > ConstantData.visionRadius)
                    return;
                var hitEnemy = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, position).GetComponent<DamageEffectController>();
                // A spawned object without a DamageEffectController also ends the cast.
                if (!hitEnemy) return;
                hitEnemy.Setup(this, 0, true);
            }
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerShootsWand, ConstantData.player.transform);
        }
        
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // damageIndex is ignored; index 0 is always used.
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, 0, true);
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
    
    [System.Serializable] public class WeaponAttribute
    {
        public MainAttribute MainAttribute;
        public AdditionAttribute AdditionAttribute;

        /// <summary>
        /// Copies both attribute fields from the given default. With null, both fields keep their
        /// default values.
        /// </summary>
        public WeaponAttribute(WeaponAttribute defaultWeaponStat)
        {
            if (defaultWeaponStat == null) return;
            MainAttribute = defaultWeaponStat.MainAttribute;
            AdditionAttribute = defaultWeaponStat.AdditionAttribute;
        }
    }
}
