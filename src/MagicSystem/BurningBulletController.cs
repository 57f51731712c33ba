/*
 * Fires roundCount rounds of burning bullets outward from where the player stood when the cast
 * began. Each round aims Amount bullets at randomly picked angle slots spaced minAngleDifference
 * apart. The rounds run in a coroutine paced by delayBetweenRound, and ExecuteSkill refuses to
 * start while either that coroutine or the cooldown is still running. Bullet hits come back
 * through the IBulletOwner callbacks to the EffectOnCollideController. ResetVariable stops any
 * running rounds, cancels the cooldown and clears the attribute.
 */
using System.Collections;
using System.Collections.Generic;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class BurningBulletController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private int roundCount;
        [SerializeField] private float delayBetweenRound;
        [SerializeField] private float minAngleDifference;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;

        /// <summary>
        /// Number of angle slots around a full circle; with minAngleDifference 30 it is (int)(360 /
        /// 30) = 12.
        /// </summary>
        private int _maxPossibleProjectileCount;

        // Cooldown
        private bool _isOnCooldown;

        // Handle on executing skill
        private Coroutine _skillCoroutine;

        // Awake is called when the script instance is being loaded
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);

            _maxPossibleProjectileCount = (int)(360f / minAngleDifference);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // A null attribute marks a first pickup, which delays the first cast by
            // Globals.DelaySkillWorking.
            bool isFirstLevel = _skillAttribute == null;

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            // Handle on first time get this weapon
            if (isFirstLevel)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }

        public void ExecuteSkill()
        {
            // A volley still in progress blocks a new one, even if the cooldown has already run
            // out.
            if (_skillCoroutine != null) return;
            if (_isOnCooldown) return;

            _isOnCooldown = true;
            StartCooldown();
            _skillCoroutine = StartCoroutine(HandleSkill());
        }

        private void StartCooldown(float duration = -1)
        {
            // For example, a base of 8 with a bonus of 0.25 gives 8 - 2 = 6 seconds; a duration
            // other than -1 overrides it.
            float actualSkillCooldown = _skillAttribute.MainAttribute.Cooldown -
                                        _skillAttribute.MainAttribute.Cooldown *
                                        PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) actualSkillCooldown = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(actualSkillCooldown, () => { _isOnCooldown = false; }).id;
        }

        private IEnumerator HandleSkill()
        {
            // Captured once, so every round fires from this point even if the player moves between
            // rounds.
            var currentPlayerTransform = CombatHelper.GetPlayerPositionVector2();
            var currentProjectileCount = _skillAttribute.MainAttribute.Amount;

            for (var roundIndex = 0; roundIndex < roundCount; roundIndex++)
            {
                // Indices are drawn afresh each round, so each round can aim in different
                // directions.
                var allRandomProjectileIndex =
                    RandomHelper.GetRandomIntList(0, _maxPossibleProjectileCount, currentProjectileCount);

                foreach (int projectileIndex in allRandomProjectileIndex)
                {
                    var bullet = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, currentPlayerTransform);
                    bullet.GetComponent<PlayerBulletController>()
                        .SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f);
                    bullet.transform.position = currentPlayerTransform;
                    // The slot index times the spacing gives the angle: index 3 with a spacing of
                    // 30 points the bullet at 90 degrees around the z axis.
                    bullet.transform.rotation = Quaternion.Euler(new Vector3(0, 0, projectileIndex * minAngleDifference));
                    bullet.transform.localScale *= _skillAttribute.MainAttribute.Size;
                }

                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerFireMagic, ConstantData.player.transform);
                yield return new WaitForSeconds(delayBetweenRound);
            }

            // Cleared only after the last round, so that ExecuteSkill can start the next volley.
            _skillCoroutine = null;
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, damageIndex: 0);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
                _skillCoroutine = null;
            }

            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
