/*
 * Runs a timed blade skill. Each cast builds an empty centre object under a reference object
 * driven by a parent constraint, spawns Amount pooled blades on it, and drives them through a
 * coroutine: an outward leg, a spin of the centre, a return leg, then cleanup. The centre object
 * also serves as the in-progress flag, so ExecuteSkill refuses a new cast until OnFinishSkill
 * destroys it. UpdateSkillAttribute must precede ExecuteSkill. ResetVariable detaches the
 * constraint source, cancels both tweens and tears down any live cast.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using UnityEngine.Animations;
using Utilities;

namespace MagicSystem
{
    public class LeafBladeController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;

        /// <summary>
        /// This acts as degrees per second: the spin tween turns the centre by baseRotateAngle *
        /// rotateDuration, so 180 with a 2 second spin gives 360 degrees.
        /// </summary>
        [SerializeField] private float baseRotateAngle;

        [SerializeField] private float movingDuration;

        [SerializeField] private float rotateDuration;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;

        private RefStruct _refStruct;

        private Coroutine _skillCoroutine;
        /// <summary>
        /// This is non-null exactly while a cast is active, and its children are the spawned
        /// blades.
        /// </summary>
        private GameObject _currentCenterGameObject;

        private int _rotateLeanTweenId;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);

            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // This runs on every update, not only the first, and pairs with HandleRemoveSource in
            // ResetVariable.
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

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
            // This blocks a new cast while a previous one is still spinning or returning, even
            // when the cooldown is shorter than the full cycle.
            if (_isOnCooldown || _currentCenterGameObject != null)
            {
                return;
            }

            _isOnCooldown = true;
            StartCooldown();

            _skillCoroutine = StartCoroutine(HandleSkill());
        }

        private void StartCooldown(float duration = -1f)
        {
            var cooldown = _skillAttribute.MainAttribute.Cooldown -
                           _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance
                               .GetCurrentBonusCooldown();

            if (duration != -1f)
            {
                cooldown = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(cooldown, () => { _isOnCooldown = false; }).id;
        }

        private IEnumerator HandleSkill()
        {
            HandleCreateCenter();

            HandleSpawnSkill(_currentCenterGameObject);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerWindSpinMagic, ConstantData.player.transform);

            // The blades travel outward for movingDuration and then halt on their own, because
            // HandleSpawnSkill passed this same value to SetDelayStopMoving.
            yield return new WaitForSeconds(movingDuration);

            _rotateLeanTweenId =
                LeanTween.rotateZ(_currentCenterGameObject, baseRotateAngle * rotateDuration, rotateDuration).id;

            yield return new WaitForSeconds(rotateDuration);

            // After the spin, the blades are turned half a turn and set moving again for another
            // movingDuration.
            HandleSkillReturn(_currentCenterGameObject);

            yield return new WaitForSeconds(movingDuration);

            OnFinishSkill(_currentCenterGameObject);
        }

        private void OnFinishSkill(GameObject centerGameObject)
        {
            // Stopping the coroutine means that, when ResetVariable calls this mid-cast, no later
            // step runs against the destroyed centre.
            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
            }

            // Every child of the centre is a pooled blade, so each one is handed back to its pool
            // before the centre itself is destroyed.
            foreach (Transform t in centerGameObject.transform)
            {
                t.GetComponent<PoolableMonoBehaviour>().Release();
            }

            Destroy(_currentCenterGameObject);
            _currentCenterGameObject = null;
        }

        private void HandleCreateCenter()
        {
            // A plain GameObject is created for each cast and destroyed in OnFinishSkill.
            // Parenting it at local zero places it exactly on the reference point.
            _currentCenterGameObject = new GameObject();
            _currentCenterGameObject.name = "CenterRef";
            _currentCenterGameObject.transform.SetParent(_refStruct.refGameObject.transform);
            _currentCenterGameObject.transform.localPosition = Vector3.zero;
        }

        private void HandleSpawnSkill(GameObject centerGameObject)
        {
            var amount = _skillAttribute.MainAttribute.Amount;
            // This spreads the blades evenly: Amount 4 gives 90 degrees, so the blades face 0, 90,
            // 180 and 270 degrees around Z.
            var rotateAngle = 360f / amount;
            var position = _refStruct.refGameObject.transform.position;

            // The blade lifetime covers the whole cycle of out, spin and back. With movingDuration
            // 0.5 and rotateDuration 1, this is 0.5 * 2 + 1 = 2 seconds.
            var delayBetweenControl = movingDuration * 2 + rotateDuration;

            for (var i = 0; i < amount; i++)
            {
                var newObject =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, position);

                // Parenting each blade to the centre lets the spin tween carry all the blades
                // around with it.
                newObject.transform.SetParent(centerGameObject.transform);
                newObject.transform.localPosition = Vector3.zero;
                newObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotateAngle * i));
                newObject.transform.localScale *= _skillAttribute.MainAttribute.Size;

                var bullet = newObject.GetComponent<BulletSystem.PlayerBulletController>();
                bullet.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, delayBetweenControl,
                    centerGameObject.transform);
                bullet.SetDelayStopMoving(movingDuration);
            }
        }

        private void HandleSkillReturn(GameObject centerGameObject)
        {
            foreach (Transform child in centerGameObject.transform)
            {
                // Multiplying the world rotation by a 180 degree Z turn flips each blade relative
                // to its current facing, and that facing already includes the spin applied to the
                // centre.
                child.transform.rotation = child.transform.rotation * Quaternion.Euler(new Vector3(0, 0, 180));
                child.GetComponent<BulletSystem.PlayerBulletController>().SetStopMoving(false);
            }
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
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            LeanTweenHelper.CheckAndCancelLeanTween(_rotateLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            if (_currentCenterGameObject != null)
            {
                OnFinishSkill(_currentCenterGameObject);
            }

            _skillAttribute = null;

            _isOnCooldown = false;
        }
    }
}
