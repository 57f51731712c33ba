/*
 * Fires a single mana orb toward the nearest enemy on each cast. When the orb hits, a second
 * pooled effect is spawned at the impact point and is set up with this same owner. Attributes must
 * arrive through UpdateSkillAttribute before ExecuteSkill, the first one starting a warm-up delay.
 * The cooldown is a LeanTween timer that clears _isOnCooldown when it ends.
 */
using AudioSystem;
using BulletSystem;
using CombatSystem;
using EnemySystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class ManaOrbController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        /// <summary>
        /// Orb projectile prefab, looked up in the pool by name.
        /// </summary>
        [SerializeField] private GameObject skillPrefab;

        /// <summary>
        /// Effect spawned where the orb hits.
        /// </summary>
        [SerializeField] private GameObject skillPrefab2;

        private EffectOnCollideController _effectOnCollideController;

        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId;

        private bool _isOnCooldown;

        private RefStruct _refStruct;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            // Only the first attribute after acquisition or reset starts the warm-up; upgrades
            // keep the current cooldown.
            var isBefore = _skillAttribute == null;

            _skillAttribute = skillAttribute;

            _effectOnCollideController.SetupAttribute(skillAttribute);

            if (isBefore)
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

        /// <summary>
        /// Cooldown 5 with a 0.2 bonus gives 5 - 1 = 4 seconds; any duration other than -1 replaces
        /// it.
        /// </summary>
        private void StartCooldown(float duration = -1)
        {
            var baseCooldown = _skillAttribute.MainAttribute.Cooldown -
                               _skillAttribute.MainAttribute.Cooldown *
                               PlayerDataManager.Instance
                                   .GetCurrentBonusCooldown();

            if (duration != -1)
            {
                baseCooldown = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(baseCooldown, () => { _isOnCooldown = false; }).id;
        }

        private void HandleSkill()
        {
            // The orb is taken from the pool at the player position, then moved to the angle
            // reference object's position further down.
            var createdProjectile =
                MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());

            var playerBulletController = createdProjectile.GetComponent<PlayerBulletController>();

            // Speed comes from the attribute; the 5f is passed to PlayerBulletController as is.
            playerBulletController.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f);

            var refTransform = _refStruct.refGameObject.transform;

            var direction = CombatHelper.GetNearestEnemyVector2();

            // The reference object is turned to face the nearest-enemy vector, and the orb copies
            // that rotation.
            var rotation = CombatHelper.GetRotationToTarget(refTransform.position, direction);

            refTransform.rotation = rotation;

            var localRotation = refTransform.rotation;

            // Overrides the spawn position with the angle reference object's position.
            createdProjectile.transform.position =
                ConstantData.playerAngleRefGameObject.transform.position;

            createdProjectile.transform.rotation = localRotation;

            SingletonMonoBehaviour<AudioController>.Instance
                .PlayOneShotSfx(Globals.SfxPlayerThrowMagic, ConstantData.player.transform);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // Index 0 is the orb itself: its hit is applied, then the follow-up effect is placed
            // at the orb's position and set up with this owner, 1 and true.
            if (damageIndex == 0)
            {
                _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, 0, true);

                var createdObject = MasterObjectPooler.Instance.GetObject(skillPrefab2.name);

                createdObject.transform.position = currentBullet.transform.position;

                createdObject.GetComponent<DamageEffectController>()
                    .Setup(this, 1, true);
            }
            else
            {
                // Any other index is applied with that index and false as the last argument.
                _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, damageIndex, false);
            }

            // The explosion sound plays for every hit, from either branch.
            SingletonMonoBehaviour<AudioController>.Instance
                .PlayOneShotSfx(Globals.SfxPlayerManaOrbExplosion, currentBullet.transform);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        /// <summary>
        /// Nulling the attribute makes the next UpdateSkillAttribute start the warm-up delay again.
        /// </summary>
        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _isOnCooldown = false;
        }
    }
}
