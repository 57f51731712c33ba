/*
 * Runs an orbiting light-ray skill. On each cast it fans projectileCount pooled rays evenly around
 * a reference object that follows the player. It spins that reference while the rays stay parented
 * to it, and releases them when a timer proportional to Amount runs out. Attributes arrive through
 * UpdateSkillAttribute before any ExecuteSkill, and the first one starts a fixed warm-up delay
 * instead of a real cooldown. Ray hits go to the EffectOnCollideController, and ResetVariable
 * tears down timers, rays and the reference rotation so the object can be reused.
 */
using System.Collections.Generic;
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class LightRayController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        /// <summary>
        /// Number of rays per cast; 360 is divided by it with integer division to space them.
        /// </summary>
        [SerializeField] private int projectileCount;

        /// <summary>
        /// Angle offset in degrees added to every ray so the fan starts at a fixed angle.
        /// </summary>
        [SerializeField] private float baseAngle;

        /// <summary>
        /// Seconds of spin per unit of Amount; the spin timer is baseDuration * Amount.
        /// </summary>
        [SerializeField] private float baseDuration;

        /// <summary>
        /// Unscaled sprite size of one ray, multiplied by the attribute Size on each cast.
        /// </summary>
        [SerializeField] private Vector2 baseSizeVector2;

        [SerializeField] private float distanceFromPlayer;

        [SerializeField] private GameObject skillPrefab;

        private EffectOnCollideController _effectOnCollideController;

        private SkillAttribute _skillAttribute;

        /// <summary>
        /// Tween id kept so ResetVariable can cancel a pending cooldown end.
        /// </summary>
        private int _cooldownLeanTweenId;

        private bool _isOnCooldown;

        private RefStruct _refStruct;

        /// <summary>
        /// True from the moment rays are spawned until OnFinishRotate; it gates both the spin in
        /// Update and a second cast.
        /// </summary>
        private bool _isRotating;

        private int _rotateLeanTweenId;

        /// <summary>
        /// Rays spawned by the current cast, released together in OnFinishRotate.
        /// </summary>
        private List<DamageEffectController> _damageEffectControllerList =
            new List<DamageEffectController>();

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            // The reference object returned here is the pivot that every ray is parented to and
            // rotated with.
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // Adding the parent constraint source makes the reference follow the player again
            // after ResetVariable removed it.
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            // A null attribute means the skill was just acquired or reset; only then is the
            // warm-up delay applied, so later upgrades leave a running cooldown untouched.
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
        /// Cooldown is shortened by the player's bonus fraction: Cooldown 4 with bonus 0.25 gives 4
        /// - 4 * 0.25 = 3 seconds. Any duration other than the -1 sentinel replaces that result
        /// outright, as the warm-up call does.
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

        private void Update()
        {
            if (!CombatHelper.GetIsHavePlayer())
            {
                return;
            }

            if (!_isRotating)
            {
                return;
            }

            // Rotates about the reference's own forward axis by Speed degrees per second; the rays
            // follow because they are its children.
            _refStruct.refGameObject.transform.Rotate(
                _refStruct.refGameObject.transform.forward *
                (_skillAttribute.MainAttribute.Speed * Time.deltaTime));
        }

        private void HandleSkill()
        {
            // A cast that arrives while rays are still spinning spawns nothing, though
            // ExecuteSkill has already started the cooldown.
            if (_isRotating)
            {
                return;
            }

            var refTransform = _refStruct.refGameObject.transform;

            // With 3 rays the step is 120 degrees; with 7 it is 51 because of integer division, so
            // the gap between the last and first ray is 54.
            var interval = 360 / projectileCount;

            for (var i = 0; i < projectileCount; i++)
            {
                var createdProjectile =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name,
                        refTransform.position);

                createdProjectile.transform.position = refTransform.position;

                createdProjectile.transform.rotation = refTransform.rotation *
                                                       Quaternion.Euler(new Vector3(0, 0, baseAngle + interval * i));

                // Pushes the ray outward along its own rotated up axis, so ray i sits
                // distanceFromPlayer away at angle baseAngle + interval * i.
                createdProjectile.transform.position += createdProjectile.transform.up * distanceFromPlayer;

                // Parenting after placement keeps the world pose and lets the spin in Update carry
                // the ray.
                createdProjectile.transform.SetParent(_refStruct.refGameObject.transform);

                var damageEffectController = createdProjectile.GetComponent<DamageEffectController>();

                var currentSize = _skillAttribute.MainAttribute.Size;

                damageEffectController.SetSlicedSpriteRendererSizeVector2(baseSizeVector2 * currentSize);

                damageEffectController.Setup(this);

                _damageEffectControllerList.Add(damageEffectController);
            }

            SingletonMonoBehaviour<AudioController>.Instance
                .PlayOneShotSfx(Globals.SfxPlayerMagic, ConstantData.player.transform);

            _isRotating = true;

            // Cancels any earlier spin timer before storing the new id. With baseDuration 2 and
            // Amount 3 the spin lasts 6 seconds.
            LeanTweenHelper.CheckAndCancelLeanTween(_rotateLeanTweenId);

            _rotateLeanTweenId = LeanTween.delayedCall(baseDuration * _skillAttribute.MainAttribute.Amount,
                OnFinishRotate).id;
        }

        private void OnFinishRotate()
        {
            _isRotating = false;
            foreach (var damageEffectController in _damageEffectControllerList)
            {
                damageEffectController.Release();
            }

            _damageEffectControllerList = new List<DamageEffectController>();

            // reset center ref rotation
            _refStruct.refGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        /// <summary>
        /// damageIndex is ignored; every ray hit is applied with index 0.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, 0, true);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        /// <summary>
        /// OnFinishRotate runs before _skillAttribute is nulled and clears _isRotating, so Update
        /// never reads a null attribute. Nulling the attribute makes the next UpdateSkillAttribute
        /// apply the warm-up delay again.
        /// </summary>
        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            LeanTweenHelper.CheckAndCancelLeanTween(_rotateLeanTweenId);

            OnFinishRotate();

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _isOnCooldown = false;
        }
    }
}
