/*
 * Emits a stream of pooled flame objects in front of the player for a limited burst on each cast.
 * Awake builds a reference object driven by a parent constraint, with two children under it.
 * RotateRef snaps to the player's rotation every frame and SkillCenter eases toward it, so flames
 * parented to SkillCenter trail behind the player's turning. A cast starts a self-rescheduling
 * LeanTween chain that spawns one flame every baseDelayBetween until a second timer ends the
 * burst. Hits are throttled per target with a timed queue.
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
    public class FlamethrowerController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private float startDistance;
        [SerializeField] private float baseDuration;
        [SerializeField] private float baseDelayBetween;
        [SerializeField] private float lerpValue;
        [SerializeField] private float bulletDuration;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private Queue<GameObject> _delayHitGameObject = new();
        private Queue<int> _delayRemoveLeanTweenId = new();
        private RefStruct _refStruct;
        private int _skillLeanTweenId;
        private GameObject _rotateRef;
        private GameObject _skillCenter;
        private int _spawnBulletLeanTweenId;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
            _rotateRef = new GameObject();
            _skillCenter = new GameObject();
            _rotateRef.name = "RotateRef";
            _skillCenter.name = "SkillCenter";
            _rotateRef.transform.SetParent(_refStruct.refGameObject.transform);
            _skillCenter.transform.SetParent(_refStruct.refGameObject.transform);
            _rotateRef.transform.localPosition = Vector3.zero;
            _skillCenter.transform.localPosition = Vector3.zero;
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            // Adds a constraint source on every call, upgrades included; ResetVariable calls the
            // matching HandleRemoveSource.
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
            var isNullSkill = _skillAttribute == null;
            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);
            if (isNullSkill)
            {
                _isOnCooldown = true;
                StartCooldown(Globals.DelaySkillWorking);
            }
        }

        public void ExecuteSkill()
        {
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
        }

        private void StartCooldown(float duration = -1)
        {
            var cooldownDuration = _skillAttribute.MainAttribute.Cooldown - (_skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown());
            if (duration != -1) cooldownDuration = duration;
            _cooldownLeanTweenId = LeanTween.delayedCall(cooldownDuration, () =>
            {
                _isOnCooldown = false;
            }).id;
        }

        private void Update()
        {
            if (ConstantData.currentGameState != GameState.GameplayState) return;
            // A level of zero means the skill is not owned, so the rotation objects are left
            // untouched.
            if ((int)ConstantData.OwnSkillLevels[(int)SkillTypeEnum.Flamethrower] == 0) return;
            _rotateRef.transform.rotation = CombatHelper.GetPlayerRotation();
            // The Slerp factor is lerpValue * deltaTime. With lerpValue 5 at 60 fps, SkillCenter
            // covers about 8% of the remaining angle each frame.
            _skillCenter.transform.rotation = Quaternion.Slerp(_skillCenter.transform.rotation, _rotateRef.transform.rotation, lerpValue * Time.deltaTime);
        }

        private void HandleSkill()
        {
            // Burst length is baseDuration times Amount. With baseDuration 1, Amount 3 and
            // baseDelayBetween 0.2, the chain spawns about 15 flames before OnFinishSkill cancels
            // the pending spawn.
            _skillLeanTweenId = LeanTween.delayedCall(baseDuration * _skillAttribute.MainAttribute.Amount, OnFinishSkill).id;
            StartSpawnBullet();
        }

        private void StartSpawnBullet()
        {
            // With no player the chain simply stops; nothing restarts it until the next cast.
            if (!CombatHelper.GetIsHavePlayer()) return;
            _spawnBulletLeanTweenId = LeanTween.delayedCall(baseDelayBetween, SpawnBullet).id;
        }

        private void SpawnBullet()
        {
            var currentChildObject = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, _refStruct.refGameObject.transform.position);
            // The flame is parented to SkillCenter so it keeps turning with it. It is then pushed
            // along its own up axis by startDistance scaled by Size, so startDistance 1 and Size 2
            // place it 2 units ahead.
            currentChildObject.transform.SetParent(_skillCenter.transform);
            currentChildObject.transform.rotation = _skillCenter.transform.rotation;
            currentChildObject.transform.Translate(currentChildObject.transform.up * (startDistance * _skillAttribute.MainAttribute.Size) , Space.World);
            currentChildObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
            currentChildObject.GetComponent<DamageEffectController>().Setup(this);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerFireRun, ConstantData.player.transform);
            // Scheduling the next spawn here keeps the chain going. _spawnBulletLeanTweenId always
            // holds the latest pending call, which is the one OnFinishSkill cancels.
            StartSpawnBullet();
        }

        private void OnFinishSkill()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_spawnBulletLeanTweenId);
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            // A target still in the queue was counted less than baseDelayBetween ago and is
            // ignored, so each target is counted at most once per spawn interval.
            if (_delayHitGameObject.Contains(targetGameObject)) return;
            var isShowDamage = _effectOnCollideController.HandleOnHitTarget(targetGameObject, currentBullet);
            // Only hits that HandleOnHitTarget reports as shown damage start the lockout. Every
            // lockout lasts the same time, so the queue head is the oldest entry when its timer
            // fires.
            if (isShowDamage)
            {
                _delayHitGameObject.Enqueue(targetGameObject);
                _delayRemoveLeanTweenId.Enqueue(LeanTween.delayedCall(baseDelayBetween, () =>
                {
                    _delayHitGameObject.Dequeue();
                    _delayRemoveLeanTweenId.Dequeue();
                }).id);   
            }
            
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        private void ClearQueue()
        {
            foreach (var removeLeanTweenId in _delayRemoveLeanTweenId)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(removeLeanTweenId);
            }
            // Timers are cancelled before the queues are replaced, so no callback dequeues from
            // the fresh empty queues.
            _delayRemoveLeanTweenId = new Queue<int>();
            _delayHitGameObject = new Queue<GameObject>();
        }

        public void ResetVariable()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_skillLeanTweenId);
            ClearQueue();
            // Cancels the pending spawn so the flame chain ends along with the skill.
            OnFinishSkill();
            _skillAttribute = null;
            _isOnCooldown = false;
        }
    }
}
