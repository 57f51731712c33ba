/*
 * Scatters Amount pooled seed bullets at random points around the player, within the vision
 * radius, on each cast, and blocks repeat casts behind a LeanTween cooldown. UpdateSkillAttribute
 * must run before ExecuteSkill, since both the cooldown and the count come from the attribute. The
 * first update arms Globals.DelaySkillWorking as an initial delay. Contacts are filtered in
 * OnHitTarget before they reach the shared EffectOnCollideController, and ResetVariable returns
 * the controller to its unconfigured state.
 */
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class LifeSeedController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;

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
            // Only a change from no attribute triggers the initial delay, so applying new
            // attributes mid-game does not restart the cooldown.
            var isNull = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            if (isNull)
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

            _isOnCooldown = true;
            StartCooldown();

            HandleSkill();
        }

        private void StartCooldown(float duration = -1f)
        {
            // For example, Cooldown 6 with bonus 0.5 gives 3 seconds. Any duration other than the
            // -1 default replaces this value.
            var cooldown = _skillAttribute.MainAttribute.Cooldown -
                           _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance
                               .GetCurrentBonusCooldown();

            if (duration != -1f)
            {
                cooldown = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(cooldown, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            // The radius range runs from 0 to ConstantData.visionRadius, so a seed can land right
            // on the player or at the edge of vision.
            var listPos = CombatHelper.GetRandomPositionAroundPlayer(_skillAttribute.MainAttribute.Amount,
                0f, ConstantData.visionRadius);

            foreach (var t in listPos)
            {
                var obj = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, t);
                var lifeSeedBullet = obj.GetComponent<LifeSeedBullet>();

                lifeSeedBullet.Setup(this);
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerLifeSeed, ConstantData.player.transform);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Both conditions are required: a tagged enemy without an IActor, or an actor that is
            // not tagged as an enemy, produces no hit effect.
            if (targetGameObject.GetComponent<IActor>() == null || !targetGameObject.CompareTag(Globals.EnemyTag))
            {
                return;
            }

            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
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
