/*
 * Drops a temporary field at a random spot near the player that damages actors inside it and drags
 * non-boss ones toward its centre. A cast is allowed only when the cooldown has ended and no field
 * coroutine is running. That coroutine spawns the field, waits out its lifetime and releases it.
 * While _currentArea is set, Update pulls each tracked actor toward the field every frame. The
 * tracked list is filled and emptied by hit and leave reports from the field.
 */
using System.Collections;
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
    public class GravityFieldController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject[] skillPrefab;
        [SerializeField] private float pullSpeed;
        [SerializeField] private float baseDuration;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private GameObject _currentArea;
        private Coroutine _areaCoroutine;
        /// <summary>
        /// Non-boss actors touched by the field, with no duplicates. HandlePull also drops entries
        /// that drift out of range.
        /// </summary>
        private List<GameObject> _currentEnemiesHitList = new();

        private void Awake()
        {
            _effectOnCollideController = GetComponent<EffectOnCollideController>();
            _effectOnCollideController.Setup(this);
        }

        public void UpdateSkillAttribute(SkillAttribute skillAttribute)
        {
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
            // Only one field exists at a time: a running coroutine blocks a new cast even after
            // the cooldown ends.
            if (_areaCoroutine != null) return;
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            _areaCoroutine = StartCoroutine(HandleSkill());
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

        private IEnumerator HandleSkill()
        {
            var defaultCount = 1;
            // Requests one random point between 0 and the vision radius around the player; only
            // element 0 is used.
            var earthPosition = CombatHelper.GetRandomPositionAroundPlayer(defaultCount, 0f, ConstantData.visionRadius);
            
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerGravityField, ConstantData.player.transform);
            // The prefab is chosen by the current skill level, so skillPrefab needs an entry at
            // each owned level index; level 2 uses skillPrefab[2].
            _currentArea = MasterObjectPoolerHelper.GetNewObject(skillPrefab[(int)ConstantData.OwnSkillLevels[(int)SkillTypeEnum.GravityField]].name, earthPosition[0]);
            _currentArea.transform.SetParent(transform);
            // Scale is half of Size on x and y, so Size 3 gives 1.5. The Vector2 becomes a Vector3
            // with z set to 0.
            _currentArea.transform.localScale = _skillAttribute.MainAttribute.Size / 2 * Vector2.one;
            var currentController = _currentArea.GetComponent<DamageEffectController>();
            currentController.Setup(this);
            yield return new WaitForSeconds(baseDuration * _skillAttribute.MainAttribute.Amount);
            // _currentArea is cleared before the release so HandlePull stops pulling toward a
            // released object. Clearing _areaCoroutine last allows the next cast.
            _currentArea = null;
            currentController.Release();
            _areaCoroutine = null;
        }

        private void Update()
        {
            HandlePull();
        }

        private void HandlePull()
        {
            if (ConstantData.currentGameState != GameState.GameplayState) return;
            if ((int)ConstantData.OwnSkillLevels[(int)SkillTypeEnum.GravityField] == 0) return;
            if (_currentEnemiesHitList.Count <= 0) return;
            if (_currentArea == null) return;
            // Iterates over a copy because out-of-range actors are removed from the list inside
            // the loop.
            foreach (var item in new List<GameObject>(_currentEnemiesHitList))
            {
                if (Vector2.Distance(item.transform.position, _currentArea.transform.position) > ConstantData.visionRadius)
                {
                    _currentEnemiesHitList.Remove(item);
                    continue;
                }
                // The step grows with the offset, so distant actors move faster: 4 units away with
                // pullSpeed 0.5 and a 0.02 s frame gives a 0.04 unit move.
                var moveVector2 = (Vector2)_currentArea.transform.position - (Vector2)item.transform.position;
                item.transform.Translate(moveVector2 * (pullSpeed * Time.deltaTime));
            }
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            if (targetGameObject.transform.CompareTag(Globals.BulletTag)) return;
            var isGetActor = targetGameObject.GetComponent<IActor>();
            if (isGetActor == null) return;
            if (!_currentEnemiesHitList.Contains(targetGameObject) && !isGetActor.IsBoss())
            {
                _currentEnemiesHitList.Add(targetGameObject);
            }
            _effectOnCollideController.OnDamageOvertimeHitTarget(targetGameObject, currentBullet);
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            if (_currentEnemiesHitList.Contains(targetGameObject))
            {
                _currentEnemiesHitList.Remove(targetGameObject);
            }
            _effectOnCollideController.OnTargetLeave(targetGameObject, currentBullet);
        }

        public void ResetVariable()
        {
            if (_areaCoroutine != null)
            {
                // Stopping the coroutine skips its own release step, so the field is released
                // below instead.
                StopCoroutine(_areaCoroutine);
                _areaCoroutine = null;
            }
            if (_currentArea != null)
            {
                _currentArea.GetComponent<DamageEffectController>().Release();
                _currentArea = null;
            }
            _currentEnemiesHitList = new List<GameObject>();
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
