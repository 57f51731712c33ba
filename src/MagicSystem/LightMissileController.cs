/*
 * Fires missiles in pairs toward the nearest enemy. A coroutine first aims a constrained reference
 * object at the target. Each iteration then spawns a left and a right missile tilted 20 degrees
 * either side of that heading and waits delayBetweenBullet before the next pair. The cooldown
 * starts when the cast begins, not when the last pair leaves. UpdateSkillAttribute must precede
 * ExecuteSkill, and ResetVariable stops an unfinished volley, cancels the cooldown tween and
 * removes the constraint source.
 */
using System.Collections;
using AudioSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.Animations;
using Utilities;

namespace MagicSystem
{
    public class LightMissileController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private float delayBetweenBullet;
        [SerializeField] private float distanceFromPlayer;
        [SerializeField] private GameObject skillPrefab;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;

        /// <summary>
        /// This holds the coroutine only while a volley is firing, so that ResetVariable can stop
        /// it. HandleSkill clears it when the volley completes normally.
        /// </summary>
        private Coroutine _currentMagicCoroutine;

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

            _currentMagicCoroutine = StartCoroutine(HandleSkill());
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
            var currentRefGameObject = _refStruct.refGameObject;
            var playerRefTransform = ConstantData.playerAngleRefGameObject.transform;

            // The reference object starts from the pose of the player's angle reference, but its
            // rotation is then replaced by the aim toward the enemy.
            currentRefGameObject.transform.position = playerRefTransform.transform.position;
            currentRefGameObject.transform.rotation = playerRefTransform.rotation;

            // The target point is sampled once per cast, so every missile in the volley is given
            // the same position even if that enemy moves.
            var currentTargetVector2 = CombatSystem.CombatHelper.GetNearestEnemyVector2();
            var targetVector = currentTargetVector2;
            var angle = CombatSystem.CombatHelper.GetRotationToTarget(currentRefGameObject.transform.position,
                targetVector);
            currentRefGameObject.transform.rotation = angle;


            // Amount counts pairs: Amount 3 with delayBetweenBullet 0.2 gives six missiles, one
            // pair each at 0, 0.2 and 0.4 seconds, and the coroutine ends at 0.6 seconds.
            for (var i = 0; i < _skillAttribute.MainAttribute.Amount; i++)
            {
                var leftMissile =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, currentRefGameObject.transform.position);
                leftMissile.transform.rotation = Quaternion.Euler(currentRefGameObject.transform.rotation.eulerAngles +
                                                                  new Vector3(0, 0, 20));
                // Each missile is pushed along its own tilted up axis, so the two missiles of a
                // pair start distanceFromPlayer from the reference point on either side of the
                // heading.
                leftMissile.transform.position += leftMissile.transform.up * distanceFromPlayer;

                var leftBullet = leftMissile.GetComponent<BulletSystem.PlayerBulletController>();
                leftBullet.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f);
                leftBullet.SetupMissile(currentTargetVector2);


                var rightMissile =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, currentRefGameObject.transform.position);
                rightMissile.transform.rotation = Quaternion.Euler(currentRefGameObject.transform.rotation.eulerAngles +
                                                                   new Vector3(0, 0, -20));
                rightMissile.transform.position += rightMissile.transform.up * distanceFromPlayer;

                var rightBullet = rightMissile.GetComponent<BulletSystem.PlayerBulletController>();
                rightBullet.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f);
                rightBullet.SetupMissile(currentTargetVector2);

                // One sound plays per pair rather than per missile.
                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerMissile, ConstantData.player.transform);

                yield return new WaitForSeconds(delayBetweenBullet);
            }

            _currentMagicCoroutine = null;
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

            // The coroutine must stop before _skillAttribute is cleared below, because the loop
            // reads Amount and Speed from it for every pair.
            if (_currentMagicCoroutine != null)
            {
                StopCoroutine(_currentMagicCoroutine);
                _currentMagicCoroutine = null;
            }

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _isOnCooldown = false;
        }
    }
}
