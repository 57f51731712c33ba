/*
 * Runs a cooldown-gated skill that swings a series of slashes around the player. ExecuteSkill
 * starts the cooldown and a coroutine that spawns MainAttribute.Amount pooled slashes one after
 * another. Each slash is parented to a reference object held on the player by a parent constraint,
 * swept through angle by LeanTween and released after moveDuration, followed by a pause of
 * delayBetweenSlash. Hits go through the EffectOnCollideController. UpdateSkillAttribute must run
 * before ExecuteSkill, because both the cooldown and the coroutine read _skillAttribute.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using CameraSystem;
using CombatSystem;
using FactorySystem;
using PlayerSystem;
using UnityEngine;
using Utilities;

namespace SkillSystem
{
    public class SlashController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;
        [SerializeField]
        private float startDistance;
        [SerializeField]
        private float angle;
        [SerializeField]
        private float delayStart;
        [SerializeField]
        private float moveDuration;
        [SerializeField]
        private float delayEnd;
        [SerializeField]
        private float delayBetweenSlash;
        [SerializeField]
        private LeanTweenType leanTweenType;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private RefStruct _refStruct;
        private GameObject _rotateRef;
        
        private DamageEffectController _currentSkill;
        private Coroutine _skillCoroutine;
        private int _skillLeanTweenId;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);

            // Creates a child marker named RotateRef under the reference object, at its origin.
            _rotateRef = new GameObject();
            _rotateRef.name = "RotateRef";
            _rotateRef.transform.SetParent(_refStruct.refGameObject.transform);
            _rotateRef.transform.localPosition = Vector3.zero;
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // Each attribute update adds the constraint source so the reference object follows the
            // player. A null attribute marks the first setup, which starts the initial delay
            // instead of a normal cooldown.
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            var isSetup = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            
            if (isSetup)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }

        public void ExecuteSkill()
        {
            // A running slash sequence blocks a new one, even after the cooldown has ended.
            if (_skillCoroutine != null)
            {
                return;
            }
            
            if (_isOnCooldown == true)
            {
                return;
            }

            _isOnCooldown = true;
            StartCooldown();
            _skillCoroutine = StartCoroutine(HandleSkill());
        }

        private void StartCooldown(float duration = -1f)
        {
            // The cooldown is reduced by the player's bonus share, so 5 s with a bonus of 0.4
            // gives 3 s. Any argument other than -1 overrides it.
            var cooldownDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown());
            
            if (duration != -1f)
            {
                cooldownDuration = duration;
            }
            
            _cooldownLeanTweenId = LeanTween.delayedCall(cooldownDuration, () => { _isOnCooldown = false; }).id;
        }

        private IEnumerator HandleSkill()
        {
            for (var areaIndex = 0; areaIndex < _skillAttribute.MainAttribute.Amount; areaIndex++)
            {
                var newSkill =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name,
                        _refStruct.refGameObject.transform.position);
                
                newSkill.transform.SetParent(_refStruct.refGameObject.transform);
                newSkill.transform.localPosition = Vector3.zero;
                // Scale grows by Size on a pooled object. DamageEffectController resets the scale
                // when the slash is disabled, so this does not build up across reuses.
                newSkill.transform.localScale *= _skillAttribute.MainAttribute.Size;
                newSkill.transform.rotation = CombatHelper.GetPlayerRotation();
                // Offsets the slash from the player along its facing, scaled with Size:
                // startDistance 1 and Size 1.5 give 1.5 units.
                newSkill.transform.Translate(newSkill.transform.up * startDistance * _skillAttribute.MainAttribute.Size, Space.World);
                
                _currentSkill = newSkill.GetComponent<DamageEffectController>();
                _currentSkill.Setup(this);

                // Even slashes get post -1 and odd ones +1, so consecutive slashes are mirrored on
                // x and sweep in opposite directions.
                var post = 1;
                if (areaIndex % 2 == 0)
                {
                    post *= -1;
                }

                newSkill.transform.localScale = new Vector3(Mathf.Abs(newSkill.transform.localScale.x) * post, newSkill.transform.localScale.y, newSkill.transform.localScale.z);
                // For angle 90 on slash 0, post2 is 90. The zero-length tween puts the slash at
                // startZ - 45, and the second tween sweeps it to startZ + 45 over moveDuration.
                // Slash 1 runs from startZ + 45 to startZ - 45. Only the sweep's id is kept.
                var post2 = angle * -post;
                var startZ = newSkill.transform.rotation.eulerAngles.z;
                _skillLeanTweenId = LeanTween.rotateZ(newSkill, startZ - post2/2, 0).setEase(leanTweenType).id;
                _skillLeanTweenId = LeanTween.rotateZ(newSkill, startZ - post2/2 + (post2), moveDuration).setEase(leanTweenType).id;
                
                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerFrontSlash, ConstantData.player.transform);

                // Each slash lives for its sweep time before being released.
                yield return new WaitForSeconds(moveDuration);

                if (_currentSkill != null)
                {
                    _currentSkill.Release();
                    _currentSkill = null;
                }
                yield return new WaitForSeconds(delayBetweenSlash);
            }
            
            // Clears the coroutine handle so ExecuteSkill can start another sequence.
            OnFinishSkill();
        }

        private void OnFinishSkill()
        {
            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
                _skillCoroutine = null;
            }
            
            if (_currentSkill != null)
            {
                _currentSkill.Release();
                _currentSkill = null;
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
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_skillLeanTweenId);
            // Stops the coroutine and releases any live slash. Clearing the attribute afterwards
            // makes the next UpdateSkillAttribute replay the initial delay.
            OnFinishSkill();
            _skillAttribute = null;
            _isOnCooldown = false;
        }
    }
}
