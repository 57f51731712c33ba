/*
 * Summons metal blades around the player on each cast. Amount blades are placed on randomly picked
 * angle slots around a reference pivot. After their start animation, a tween sweeps the pivot
 * through rotateAngle so the parented blades slash together, then they fade and return to the
 * pool. The stages chain through LeanTween callbacks from HandleSkill to StartRotate,
 * OnFinishRotate and ClearCenterRef. Each stage stores its tween id in one field so ResetVariable
 * can cancel whichever stage is pending. Attributes come through UpdateSkillAttribute first, the
 * first one starting a warm-up delay.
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
    public class MetalBladeController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;

        /// <summary>
        /// Angle step between blade slots in degrees; it also fixes how many slots exist.
        /// </summary>
        [SerializeField]
        private float minAngleDifference;

        /// <summary>
        /// Distance of each blade from the pivot.
        /// </summary>
        [SerializeField]
        private float distance;

        /// <summary>
        /// Pause after the start animation before the sweep begins.
        /// </summary>
        [SerializeField]
        private float delayBeforeRotate;

        [SerializeField]
        private float rotateDuration;

        /// <summary>
        /// Target Z angle of the pivot for the sweep tween, reached over rotateDuration.
        /// </summary>
        [SerializeField]
        private float rotateAngle;

        /// <summary>
        /// Used both as the fade length and as the delay before blades are released.
        /// </summary>
        [SerializeField]
        private float delayBeforeDisappeared;

        /// <summary>
        /// Blades of the current cast, released and cleared in ClearCenterRef.
        /// </summary>
        private List<GameObject> _bladeGameObjectList = new List<GameObject>();

        private EffectOnCollideController _effectOnCollideController;

        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId;

        private bool _isOnCooldown;

        /// <summary>
        /// Number of angle slots: minAngleDifference 30 gives 360 / 30 = 12 slots, passed to
        /// RandomHelper as the upper bound.
        /// </summary>
        private int _maxPossibleProjectileCount;

        private RefStruct _refStruct;

        /// <summary>
        /// Shared by all three chained tweens; only the latest id is held.
        /// </summary>
        private int _leanTweenId;

        /// <summary>
        /// Read from the prefab so the sweep waits until blades finish appearing.
        /// </summary>
        private float _startAnimationDuration;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _maxPossibleProjectileCount = (int)(360 / minAngleDifference);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);

            _startAnimationDuration = skillPrefab.GetComponent<DamageEffectController>().GetStartDuration();
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            // Only the first attribute after acquisition or reset starts the warm-up.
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
        /// Cooldown 6 with bonus 0.5 gives 3 seconds; any duration other than -1 replaces it.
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
            var amount = _skillAttribute.MainAttribute.Amount;

            var centerPosition = _refStruct.refGameObject.transform.position;

            // The previous sweep left the pivot at rotateAngle; zeroing it first keeps the slot
            // angles below measured from zero.
            _refStruct.refGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);

            // Amount slot indices are drawn from RandomHelper between 0 and the slot count.
            var amountList = RandomHelper.GetRandomIntList(0,
                _maxPossibleProjectileCount, amount);

            foreach (var t in amountList)
            {
                var createdProjectile =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name,
                        (Vector2)centerPosition);

                createdProjectile.transform.SetParent(_refStruct.refGameObject.transform);

                createdProjectile.GetComponent<DamageEffectController>().Setup(this);

                // Local origin puts the blade on the pivot before the outward offset.
                createdProjectile.transform.localPosition = Vector3.zero;

                // Slot index times the step gives the world angle: slot 3 with step 30 is 90
                // degrees.
                createdProjectile.transform.rotation = Quaternion.Euler(new Vector3(0, 0, t * minAngleDifference));

                // Moves the blade distance units along its rotated up axis.
                createdProjectile.transform.position += createdProjectile.transform.up * distance;

                createdProjectile.GetComponent<MetalBladeSizeController>()
                    .ChangeSize(_skillAttribute.MainAttribute.Size);

                _bladeGameObjectList.Add(createdProjectile);
            }

            SingletonMonoBehaviour<AudioController>.Instance
                .PlayOneShotSfx(Globals.SfxPlayerMetalBladeAppears, ConstantData.player.transform);

            // Waits for the appear animation plus delayBeforeRotate, then sweeps.
            _leanTweenId = LeanTween.delayedCall(_startAnimationDuration + delayBeforeRotate, StartRotate).id;
        }

        private float _delayBeforeGlow = 0.15f;
        
        private void StartRotate()
        {
           
            SingletonMonoBehaviour<AudioController>.Instance
                .PlayOneShotSfx(Globals.SfxPlayerFrontSlash, ConstantData.player.transform);
        
            // easeOutExpo makes the slash fast at the start and slow at the end; completion starts
            // the fade.
            _leanTweenId = LeanTween.rotateZ(_refStruct.refGameObject, rotateAngle, rotateDuration).setOnComplete(OnFinishRotate).setEase(LeanTweenType.easeOutExpo).id;
        }

        private void OnFinishRotate()
        {
            foreach (var bladeGameObject in _bladeGameObjectList)
            {
                // Fades alpha from 1 to 0 over delayBeforeDisappeared; the timer below releases
                // the blades when it ends.
                bladeGameObject.GetComponent<DamageEffectController>().StartChangeAlpha(1, 0, delayBeforeDisappeared);
            }

            _leanTweenId = LeanTween.delayedCall(delayBeforeDisappeared,ClearCenterRef).id;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, 0, true);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        private void ClearCenterRef()
        {
            foreach (var bladeGameObject in _bladeGameObjectList)
            {
                var poolableMonoBehaviour = bladeGameObject.GetComponent<PoolableMonoBehaviour>();

                poolableMonoBehaviour.Release();
            }

            _bladeGameObjectList.Clear();
        }

        /// <summary>
        /// Cancelling the shared tween before ClearCenterRef stops a pending stage from touching
        /// blades after they are released.
        /// </summary>
        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenId);

            ClearCenterRef();

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _isOnCooldown = false;
        }
    }
}
