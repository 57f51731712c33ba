/*
 * Fires a timed volley of projectiles from a reference object that follows the player.
 * UpdateSkillAttribute stores the attributes and, on the first call after creation or a reset,
 * starts an initial cooldown of Globals.DelaySkillWorking. ExecuteSkill does nothing until a
 * LeanTween delayed call clears _isOnCooldown. Once off cooldown, it restarts the cooldown and
 * runs a coroutine that aims along the player's rotation and releases Amount bullets, one every
 * delayBetweenRound seconds, alternating left and right of the centre line. ResetVariable stops
 * that coroutine, cancels the cooldown tween and clears the attributes, so the next update counts
 * as a first setup again.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class StormController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;

        [SerializeField]
        private float startDistance;

        /// <summary>
        /// Sideways offset of each bullet from the centre line, scaled by Size; its sign alternates
        /// from bullet to bullet.
        /// </summary>
        [SerializeField]
        private float distanceFromCenter;

        [SerializeField]
        private float delayBetweenRound;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        /// <summary>
        /// Id of the pending delayed call that ends the cooldown, kept so ResetVariable can cancel
        /// it.
        /// </summary>
        private int _cooldownLeanTweenId = 0;
        private bool _isOnCooldown;
        /// <summary>
        /// Reference object and parent constraint obtained in Awake; HandleSkill reads the
        /// reference transform for both spawn position and aim.
        /// </summary>
        private RefStruct _refStruct;
        /// <summary>
        /// Handle of the running volley coroutine, kept so ResetVariable can stop it.
        /// </summary>
        private Coroutine _skillCoroutine;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            // A null attribute means the skill has never been set up, or has been reset since, and
            // that triggers the initial delay below.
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

            _isOnCooldown = true;
            StartCooldown();

            _skillCoroutine = StartCoroutine(HandleSkill());
        }

        #region Skill Logic

        private void StartCooldown(float duration = -1)
        {
            // Cooldown is shortened by the player's bonus fraction: a cooldown of 10 with a bonus
            // of 0.2 gives 10 - 2 = 8 seconds.
            float currentDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown *
                PlayerDataManager.Instance.GetCurrentBonusCooldown());

            // A value of -1 means "use the computed duration"; any other value, such as the
            // initial delay, replaces it.
            if (duration != -1)
            {
                currentDuration = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(currentDuration, () => _isOnCooldown = false).id;
        }

        private IEnumerator HandleSkill()
        {
            // The aim is set once per cast, before the loop, from the player's current rotation.
            _refStruct.refGameObject.transform.rotation = CombatHelper.GetPlayerRotation();

            for (int bulletIndex = 0; bulletIndex < _skillAttribute.MainAttribute.Amount; bulletIndex++)
            {
                GameObject nextBullet =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name,
                        _refStruct.refGameObject.transform.position);

                nextBullet.transform.rotation = _refStruct.refGameObject.transform.rotation;
                // transform.up is already a world direction, so translating in Space.World pushes
                // the bullet forward along its own facing by startDistance * Size.
                nextBullet.transform.Translate(nextBullet.transform.up * startDistance *
                    _skillAttribute.MainAttribute.Size, Space.World);
                nextBullet.transform.localScale *= _skillAttribute.MainAttribute.Size;

                float distanceToTranslate = distanceFromCenter;

                // Even indices shift toward the negative right axis and odd ones toward the
                // positive: with distanceFromCenter 0.5 and Size 2, bullet 0 moves -1 and bullet 1
                // moves +1.
                if (bulletIndex % 2 == 0)
                {
                    distanceToTranslate *= -1;
                }

                nextBullet.transform.Translate(nextBullet.transform.right * distanceToTranslate *
                    _skillAttribute.MainAttribute.Size, Space.World);


                // Registers this controller as the bullet's owner, so that bullet's hits come back
                // through OnHitTarget and OnTargetLeave.
                nextBullet.GetComponent<PlayerBulletController>()
                    .SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed);

                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerMagic, ConstantData.player.transform);
                
                // Spaces the bullets out in time. The loop reads Amount again on every pass, so a
                // change to the attributes in the middle of a volley applies to the bullets still
                // to come.
                yield return new WaitForSeconds(delayBetweenRound);
            }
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
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            // The coroutine is stopped before _skillAttribute is cleared, so no later step of the
            // volley reads the null attribute.
            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
                _skillCoroutine = null;
            }

            _skillAttribute = null;

            // Cancelling the pending delayed call keeps it from clearing _isOnCooldown after the
            // skill has been set up again.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }

        #endregion
    }
}
