/*
 * Runs an orbiting wisp skill. Pooled projectiles are spread at equal angles around a reference
 * object, each with a separately instantiated visual that follows it every frame. Update spins the
 * reference object and, each time the cooldown ends, starts a tween that moves the ring between
 * minDistance and maxDistance, alternating direction and playing an in or out sound.
 * UpdateSkillAttribute rebuilds the ring and, if a tween was running, restarts it from the current
 * distance. ResetVariable cancels both tweens, releases the projectiles and clears the state.
 */
using SkillSystem;
using System.Collections.Generic;
using UnityEngine;
using Utilities;
using PlayerSystem;
using QFSW.MOP2;

namespace MagicSystem
{
    public class WispController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private GameObject wispVisual;
        /// <summary>
        /// Degrees per second the ring turns, multiplied by the skill's Speed.
        /// </summary>
        [SerializeField] private float baseRotateAngle;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;

        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private List<GameObject> _currentSkillList = new List<GameObject>();
        private List<GameObject> _visuals = new List<GameObject>();

        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private RefStruct _refStruct;

        /// <summary>
        /// HandleSkill reads this to pick the tween direction, then flips it. Between calls it
        /// therefore holds the opposite of the running tween's direction, which UpdateAmount relies
        /// on. Starting false makes the first tween run from maxDistance to minDistance.
        /// </summary>
        private bool _isExpanding = false;
        private float _currentDistance = 0f;
        private int _changeSizeLeanTweenId;
        /// <summary>
        /// Holds seconds, not a fraction: the cooldown duration minus time already passed in the
        /// size tween. UpdateAmount uses it as the length of the restarted tween.
        /// </summary>
        private float _durationLeftPercent = 0f;

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);

            // Projectiles are parented to this reference object, so rotating it turns the whole
            // ring.
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);

            _skillAttribute = skillAttribute;
            _effectOnCollideController.SetupAttribute(skillAttribute);

            UpdateAmount();
        }

        private void UpdateAmount()
        {
            ClearOldList();
            CreateNewList();

            // A running cooldown means a size tween was started. It is restarted from the current
            // distance toward the same end point over the time that was left.
            if (_isOnCooldown)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(_changeSizeLeanTweenId);

                if (!_isExpanding)
                {
                    _changeSizeLeanTweenId = LeanTween.value(_currentDistance, maxDistance, _durationLeftPercent)
                        .setOnUpdate(UpdateDistance).id;
                }
                else
                {
                    _changeSizeLeanTweenId = LeanTween.value(_currentDistance, minDistance, _durationLeftPercent)
                        .setOnUpdate(UpdateDistance).id;
                }
            }
        }

        private void ClearOldList()
        {
            if (_currentSkillList.Count == 0)
            {
                return;
            }

            foreach (var skill in _currentSkillList)
            {
                // Projectiles go back to the pool; visuals were made with Instantiate, so they are
                // destroyed.
                skill.GetComponent<PoolableMonoBehaviour>().Release();
            }
            foreach (var visual in _visuals)
            {
                DestroyImmediate(visual);
            }

            _currentSkillList.Clear();
            _visuals.Clear();
        }

        private void CreateNewList()
        {
            int amount = _skillAttribute.MainAttribute.Amount;
            // Angle between wisps, e.g. Amount 4 gives 90 degrees.
            float rotateValue = 360f / amount;
            Vector2 refTargetPosition = _refStruct.refGameObject.transform.position;

            // Zero means no ring since the last reset, so it starts at minDistance. Otherwise it
            // keeps the current distance, so a rebuild mid-tween doesn't jump.
            if (_currentDistance == 0f)
            {
                _currentDistance = minDistance;
            }

            for (int i = 0; i < amount; i++)
            {
                GameObject skill = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, refTargetPosition);
                GameObject visual = Instantiate(wispVisual);

                skill.transform.SetParent(_refStruct.refGameObject.transform);
                skill.transform.localPosition = Vector3.zero;
                skill.transform.localScale *= _skillAttribute.MainAttribute.Size;
                visual.transform.localScale *= _skillAttribute.MainAttribute.Size;

                // Turns each projectile to its slot angle relative to the reference object, then
                // pushes it out along its own up axis by the current radius.
                skill.transform.rotation =
                    Quaternion.Euler(new Vector3(0, 0, _refStruct.refGameObject.transform.rotation.eulerAngles.z + (rotateValue * i)));
                skill.transform.Translate(skill.transform.up * _currentDistance, Space.World);

                // Fixed offset of the visual from its projectile; Update applies the same offset
                // every frame.
                visual.transform.position = new Vector2(skill.transform.position.x - 0.019f, skill.transform.position.y + 0.245f);

                DamageEffectController damageEffectController = skill.GetComponent<DamageEffectController>();
                damageEffectController.Setup(this);

                _currentSkillList.Add(skill);
                _visuals.Add(visual);
            }
        }

        public void ExecuteSkill() { }

        private void StartCooldown()
        {
            // Clearing the flag lets the next Update start another expand or contract cycle.
            _cooldownLeanTweenId = LeanTween.delayedCall(GetDuration(),
                () =>
                {
                    _isOnCooldown = false;
                }).id;
        }

        private float GetDuration()
        {
            // Cooldown reduced by the player's bonus fraction, e.g. 4 s with a 0.25 bonus gives 3
            // s. It is used both as the cooldown and as the tween length.
            return _skillAttribute.MainAttribute.Cooldown -
                   _skillAttribute.MainAttribute.Cooldown * PlayerDataManager.Instance.GetCurrentBonusCooldown();
        }

        private void HandleSkill()
        {
            float duration = GetDuration();

            if (_isExpanding)
            {
                _changeSizeLeanTweenId = LeanTween.value(minDistance, maxDistance, duration)
                    .setOnUpdate(UpdateDistance).id;

                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerWispOut
                    , ConstantData.player.transform);

            }
            else
            {
                _changeSizeLeanTweenId = LeanTween.value(maxDistance, minDistance, duration)
                    .setOnUpdate(UpdateDistance).id;

                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerWispIn
                    , ConstantData.player.transform);
            }

            _isExpanding = !_isExpanding;
        }

        private void UpdateDistance(float distance)
        {
            _currentDistance = distance;

            foreach (var skill in _currentSkillList)
            {
                // Moves back to the parent's origin, then out along the rotated up axis, so
                // changing the radius keeps each wisp at its angle.
                skill.transform.localPosition = Vector3.zero;
                skill.transform.Translate(skill.transform.up * _currentDistance, Space.World);
            }

            // passed is the time elapsed in the tween, in seconds.
            float passedTimePercent = LeanTween.descr(_changeSizeLeanTweenId).passed;
            _durationLeftPercent = GetDuration() - passedTimePercent;
        }

        private void Update()
        {
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }

            // A level of zero at this index means the skill isn't owned, so neither rotation nor
            // cycles run.
            if (ConstantData.OwnSkillLevels[32] == 0)
            {
                return;
            }

            if (_refStruct.refGameObject == null)
            {
                return;
            }

            _refStruct.refGameObject.
                transform.Rotate(0, 0, baseRotateAngle * _skillAttribute.MainAttribute.Speed * Time.deltaTime, Space.World);

            // Visuals and projectiles share indexes because CreateNewList adds them in pairs.
            for (int i = 0; i < _visuals.Count; i++)
            {
                _visuals[i].transform.position =
                    new Vector2(_currentSkillList[i].transform.position.x - 0.019f
                    , _currentSkillList[i].transform.position.y + 0.245f);
            }

            if (_isOnCooldown)
            {
                return;
            }

            // Set before starting the cooldown, so only one cycle starts per cooldown period.
            _isOnCooldown = true;
            StartCooldown();
            HandleSkill();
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

            // Cancelled before the projectiles are released, so UpdateDistance can't move objects
            // already back in the pool.
            LeanTweenHelper.CheckAndCancelLeanTween(_changeSizeLeanTweenId);

            ClearOldList();
            _currentDistance = 0f;
            _durationLeftPercent = 0f;
            _skillAttribute = null;

            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);

            _isOnCooldown = false;
        }
    }
}
