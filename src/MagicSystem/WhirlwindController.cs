/*
 * Spins a set of projectiles around the player by parenting them to a reference object that Update
 * keeps rotating. A cast starts a coroutine that spawns Amount bullets, one every
 * delayBetweenRound seconds. Each bullet is passed bulletDuration, placed at the player position
 * sampled when the cast began and parented to the reference object. ExecuteSkill refuses to start
 * while that coroutine is still running or the skill is on cooldown, and the coroutine clears its
 * own handle when done. Update turns the reference object at baseRotateAngle times Speed degrees
 * per second, so the parented bullets orbit as it turns.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class WhirlwindController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField]
        private GameObject skillPrefab;

        /// <summary>
        /// Seconds between successive bullets in one cast.
        /// </summary>
        [SerializeField]
        private float delayBetweenRound;

        /// <summary>
        /// Passed as the third argument to each bullet's SetupPlayerBullet.
        /// </summary>
        [SerializeField]
        private float bulletDuration;

        /// <summary>
        /// Base turn rate of the reference object, multiplied by Speed in Update.
        /// </summary>
        [SerializeField]
        private float baseRotateAngle;

        private Queue<GameObject> _currentBulletList = new Queue<GameObject>();
        private Queue<int> _bulletDurationLeanTweenList = new Queue<int>();

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId = 0;
        private bool _isOnCooldown;
        /// <summary>
        /// Non-null while a volley is still spawning; ExecuteSkill uses it as a guard.
        /// </summary>
        private Coroutine _skillCoroutine;
        private RefStruct _refStruct;

        void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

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
            // A volley that is still spawning blocks a new one even after the cooldown has
            // elapsed. The handle is cleared only at the end of HandleSkill or in ResetVariable.
            if (_skillCoroutine != null)
            {
                return;
            }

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
            float currentDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown *
                PlayerDataManager.Instance.GetCurrentBonusCooldown());
            
            if (duration != -1)
            {
                currentDuration = duration;
            }

            _cooldownLeanTweenId = LeanTween.delayedCall(currentDuration, () => _isOnCooldown = false).id;
        }

        private IEnumerator HandleSkill()
        {
            // Captured once per cast. Each bullet is moved to this point after parenting, so later
            // bullets in the volley start where the player stood when the cast began.
            Vector2 currentPlayerTransform = CombatHelper.GetPlayerPositionVector2();
            
            for (int roundIndex = 0; roundIndex < _skillAttribute.MainAttribute.Amount; roundIndex++)
            {
                GameObject nextBullet =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
                nextBullet.GetComponent<PlayerBulletController>()
                    .SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, bulletDuration);
                // Parenting to the rotating reference object is what makes the bullet circle with
                // it.
                nextBullet.transform.SetParent(_refStruct.refGameObject.transform);
                nextBullet.transform.position = currentPlayerTransform;
                // The world rotation is zeroed so each bullet starts with the same orientation
                // whatever the reference object's current spin.
                nextBullet.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                nextBullet.transform.localScale *= _skillAttribute.MainAttribute.Size;

                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerWindSpinMagic, ConstantData.player.transform);

                yield return new WaitForSeconds(delayBetweenRound);
            }

            // Clearing the handle here lets ExecuteSkill start the next volley once the cooldown
            // also allows it.
            _skillCoroutine = null;
        }

        private void Update()
        {
            // Rotation pauses whenever the game is not in the gameplay state.
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }

            // No rotation while the OwnSkillLevels entry at index 31 is zero.
            if (ConstantData.OwnSkillLevels[31] == 0)
            {
                return;
            }
            
            // Guards against a reference object that does not exist.
            if (_refStruct.refGameObject == null)
            {
                return;
            }

            // Rotates in degrees per second: a baseRotateAngle of 90 with Speed 2 turns the
            // reference object, and every bullet parented to it, 180 degrees each second;
            // Time.deltaTime keeps the rate independent of frame rate.
            _refStruct.refGameObject.transform.Rotate(0, 0,
                baseRotateAngle * _skillAttribute.MainAttribute.Speed *
                Time.deltaTime, Space.World);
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

            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
                _skillCoroutine = null;
            }

            _currentBulletList.Clear();

            // Each stored tween id is cancelled before the queue is emptied.
            foreach (var leanTweenId in _bulletDurationLeanTweenList)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(leanTweenId);
            }
            
            _bulletDurationLeanTweenList.Clear();
            
            _skillAttribute = null;

            // Cancels the pending end of cooldown so it cannot fire after the reset, and the flag
            // is cleared directly.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }

        #endregion
    }
}
