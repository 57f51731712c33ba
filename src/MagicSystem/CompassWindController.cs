/*
 * Fires Amount rounds of four bullets, one per 90-degree heading, and parents them to a reference
 * object built through ParentConstraintHelper. Each bullet is told to turn by anglePerRotate
 * several times during its flight. Rounds run in a coroutine spaced by delayBetweenRound, and
 * ExecuteSkill waits for both that coroutine and the LeanTween-driven cooldown flag.
 * UpdateSkillAttribute adds a constraint source; ResetVariable removes it, stops the rounds,
 * cancels the cooldown and clears the attribute. Bullet hits are forwarded to the
 * EffectOnCollideController.
 */
using System.Collections;
using BulletSystem;
using CombatSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class CompassWindController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        /// <summary>
        /// Angle passed to every SetDelayRotate call.
        /// </summary>
        [SerializeField] private float anglePerRotate;
        [SerializeField] private float delayBeforeRotate;
        [SerializeField] private float rotateDuration;
        [SerializeField] private float delayBetweenRound;
        /// <summary>
        /// Number of SetDelayRotate calls per bullet; it also scales the bullet's third setup
        /// argument.
        /// </summary>
        [SerializeField] private int rotateCount;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;

        // Cooldown
        private bool _isOnCooldown;

        // Handle on executing skill
        private Coroutine _skillCoroutine;

        // Cache
        private RefStruct _refStruct;

        // Awake is called when the script instance is being loaded
        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);

            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // Runs on every attribute update, not only the first, and before the first-pickup
            // check.
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            
            // A first pickup delays the first cast by Globals.DelaySkillWorking.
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
            if (_skillCoroutine != null) return;
            if (_isOnCooldown) return;

            _isOnCooldown = true;
            StartCooldown();
            _skillCoroutine = StartCoroutine(HandleSkill());
        }

        private void StartCooldown(float duration = -1)
        {
            // For example, a base of 4 with a bonus of 0.25 gives 4 - 1 = 3 seconds; any duration
            // other than -1 replaces it.
            float actualSkillCooldown = _skillAttribute.MainAttribute.Cooldown - _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
            if (duration != -1) actualSkillCooldown = duration;

            _cooldownLeanTweenId = LeanTween.delayedCall(actualSkillCooldown, () => { _isOnCooldown = false; }).id;
        }

        private IEnumerator HandleSkill()
        {
            // Amount counts rounds here, each of four bullets, so an Amount of 2 gives 8 bullets.
            for (var roundIndex = 0; roundIndex < _skillAttribute.MainAttribute.Amount; roundIndex++)
            {
                HandleSpawnProjectile(true, true);
                HandleSpawnProjectile(true, false);
                HandleSpawnProjectile(false, true);
                HandleSpawnProjectile(false, false);

                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerMagic, ConstantData.player.transform);
                yield return new WaitForSeconds(delayBetweenRound);
            }

            _skillCoroutine = null;
        }

        private void HandleSpawnProjectile(bool isTop, bool isLeft)
        {
            var bullet = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2());
            
            PlayerBulletController playerBulletController = bullet.GetComponent<PlayerBulletController>();
            // The third argument is (rotateDuration + delayBeforeRotate) * (rotateCount + 1); with
            // 0.5, 0.5 and 3 rotations that is 1 * 4 = 4.
            playerBulletController.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, ((rotateDuration + delayBeforeRotate) * (rotateCount + 1)));

            Vector3 rotation = new Vector3();
            // Top-left gives 0 degrees, top-right 90, bottom-right 180, and the remaining
            // bottom-left case 270.
            if (isTop && isLeft) rotation.z = 0;
            else if (isTop && !isLeft) rotation.z = 90;
            else if (!isTop && !isLeft) rotation.z = 180;
            else rotation.z = 270;
            
            bullet.transform.position = CombatHelper.GetPlayerPositionVector2();
            bullet.transform.rotation = Quaternion.Euler(rotation);
            bullet.transform.localScale *= _skillAttribute.MainAttribute.Size;
            // With worldPositionStays set to true, the bullet keeps the player position it was
            // just given while it becomes a child of the reference object.
            bullet.transform.SetParent(_refStruct.refGameObject.transform, true);

            // Called once per rotation, each time with the same angle, delay and duration.
            for (int i = 0; i < rotateCount; i++) playerBulletController.SetDelayRotate(anglePerRotate, delayBeforeRotate, rotateDuration);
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
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            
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
