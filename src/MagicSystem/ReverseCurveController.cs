/*
 * Fires a burst of Amount bullets toward the nearest enemy from a coroutine, one every
 * delayBetweenBullet. Each primary hit that the effect controller accepts spawns two return
 * bullets at the target, angled 20 degrees either side of the line back to the player and set up
 * with SetupMissile and the player object. Return bullets are tracked in a list, and Update
 * releases them once they come within releaseDistance of the player. Attributes come through
 * UpdateSkillAttribute before ExecuteSkill, the first starting a warm-up delay, and ResetVariable
 * stops a running burst.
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
    public class ReverseCurveController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        
        /// <summary>
        /// Prefab of the return bullets.
        /// </summary>
        [SerializeField] private GameObject skill2Prefab;

        /// <summary>
        /// Seconds between shots in a burst, also waited after the last shot.
        /// </summary>
        [SerializeField] private float delayBetweenBullet;

        /// <summary>
        /// How far each return bullet is pushed along its own up axis from the hit point.
        /// </summary>
        [SerializeField] private float distanceFromPlayer;

        /// <summary>
        /// Return bullets at or within this distance of the player are released.
        /// </summary>
        [SerializeField] private float releaseDistance;

        private EffectOnCollideController _effectOnCollideController;

        private SkillAttribute _skillAttribute;

        private int _cooldownLeanTweenId;

        private bool _isOnCooldown;

        /// <summary>
        /// Held so ResetVariable can stop a burst partway.
        /// </summary>
        private Coroutine _currentMagicCoroutine;

        private RefStruct _refStruct;

        /// <summary>
        /// Return bullets still in flight, pruned in Update.
        /// </summary>
        private List<PoolableMonoBehaviour> _currentReverseSkillList =
            new List<PoolableMonoBehaviour>();

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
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

            // The burst runs over several frames while the cooldown runs alongside it.
            _currentMagicCoroutine = StartCoroutine(HandleSkill());
        }

        /// <summary>
        /// Cooldown 2 with bonus 0.1 gives 1.8 seconds; any duration other than -1 replaces it.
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


        private IEnumerator HandleSkill()
        {
            // Aim is chosen once per burst: the pivot faces the nearest-enemy vector and every
            // bullet copies its rotation.
            var direction = CombatHelper.GetNearestEnemyVector2();

            var rotation = CombatHelper.GetRotationToTarget(_refStruct.refGameObject.transform.position, direction);
            
            _refStruct.refGameObject.transform.rotation = rotation;
            
            // The bound re-reads Amount on each pass; ResetVariable stops the coroutine before
            // nulling the attribute, so the loop never reads null.
            for (var i = 0; i < _skillAttribute.MainAttribute.Amount; i++)
            {
                var createdProjectile =
                    MasterObjectPoolerHelper.GetNewObject(skillPrefab.name,
                        _refStruct.refGameObject.transform.position);
                
                createdProjectile.transform.rotation = _refStruct.refGameObject.transform.rotation;
                
                // Multiplies the pooled object's current scale by Size.
                createdProjectile.transform.localScale *= _skillAttribute.MainAttribute.Size;
                
                var playerBulletController = createdProjectile.GetComponent<PlayerBulletController>();
                
                playerBulletController.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f);
                
                SingletonMonoBehaviour<AudioController>.Instance
                    .PlayOneShotSfx(Globals.SfxPlayerMagic, ConstantData.player.transform);
                
                yield return new WaitForSeconds(delayBetweenBullet);
            }

            _currentMagicCoroutine = null;
        }

        /// <summary>
        /// Builds two return bullets from the hit point. The base rotation faces the player; the
        /// first gets +20 degrees and the second -20, so they leave in a V.
        /// </summary>
        private void OnReverse(Vector2 startPosition)
        {
            var rotation = CombatHelper.GetRotationToTarget(startPosition, CombatHelper.GetPlayerPositionVector2());

            var createdObject =
                MasterObjectPoolerHelper.GetNewObject(skill2Prefab.name, startPosition);

            createdObject.transform.rotation = rotation;
            
            createdObject.transform.rotation  *= Quaternion.Euler(new Vector3(0,0,20));
            
            // Offset along the rotated up axis, so the bullet starts distanceFromPlayer from the
            // hit point in its own direction.
            createdObject.transform.position += createdObject.transform.up * distanceFromPlayer;

            createdObject.transform.localScale *= _skillAttribute.MainAttribute.Size;

            var playerBulletController = createdObject.GetComponent<PlayerBulletController>();

            // These bullets get ConstantData.entityHolder and 1 as extra arguments, unlike
            // primaries, which use the defaults.
            playerBulletController.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f,
                ConstantData.entityHolder, 1);

            playerBulletController.SetupMissile(Vector2.zero, ConstantData.player);

            
            var secondCreatedObject =
                MasterObjectPoolerHelper.GetNewObject(skill2Prefab.name, startPosition);
            
            secondCreatedObject.transform.rotation = rotation;
            
            secondCreatedObject.transform.rotation *= Quaternion.Euler(new Vector3(0,0,-20));
            
            secondCreatedObject.transform.position += secondCreatedObject.transform.up * distanceFromPlayer;

            secondCreatedObject.transform.localScale *= _skillAttribute.MainAttribute.Size;

            var secondPlayerBulletController = secondCreatedObject.GetComponent<PlayerBulletController>();

            secondPlayerBulletController.SetupPlayerBullet(this, _skillAttribute.MainAttribute.Speed, 5f,
                ConstantData.entityHolder, 1);

            secondPlayerBulletController.SetupMissile(Vector2.zero, ConstantData.player);

            _currentReverseSkillList.Add(playerBulletController);

            _currentReverseSkillList.Add(secondPlayerBulletController);
        }

        /// <summary>
        /// Prunes return bullets only during gameplay and only while the skill level entry at index
        /// 43 is nonzero.
        /// </summary>
        private void Update()
        {
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }
            
            if ((int) ConstantData.OwnSkillLevels[43] == 0)
            {
                return;
            }
            
            var currentPosition = CombatHelper.GetPlayerPositionVector2();

            // Iterates a copy so entries can be removed from the real list inside the loop.
            foreach (var monoBehaviour in new List<PoolableMonoBehaviour>(_currentReverseSkillList))
            {
                // Releases when the distance is at most releaseDistance: with 0.5, a bullet 0.4
                // away is released and one 0.6 away keeps flying.
                if (!(Vector2.Distance(monoBehaviour.transform.position, currentPosition) > releaseDistance))
                {
                    monoBehaviour.Release();

                    _currentReverseSkillList.Remove(monoBehaviour);
                }
            }
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // damageIndex is not passed on; every hit is applied with index 0 and true.
            var isSuccess = _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet, 0, true);

            // Only a hit with index 0 that the controller reports as successful spawns a reverse
            // pair; hits reported with a nonzero damageIndex never spawn more.
            if (isSuccess && damageIndex == 0)
            {
                OnReverse(targetGameObject.transform.position);
            }
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        /// <summary>
        /// Only the running burst is stopped; return bullets already in the list stay tracked.
        /// Nulling the attribute makes the next UpdateSkillAttribute apply the warm-up again.
        /// </summary>
        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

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
