/*
 * Produces a series of shock areas centred where the player stood when the skill was cast. Each
 * cast runs a coroutine that spawns one pooled area per round and keeps it for delayBetweenRound
 * before ending it. After the last round the coroutine waits delayBeforeStop and then clears its
 * own handle. While that handle is set, a new cast is refused even if the cooldown has ended.
 * ResetVariable stops the run early.
 */
using System.Collections;
using AudioSystem;
using CombatSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    public class GroundShakeController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject[] skillPrefab;
        [SerializeField] private float delayBetweenRound;
        [SerializeField] private float delayBeforeStop;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        private Coroutine _skillCoroutine;
        /// <summary>
        /// Holds only the current round's area; it is null between rounds and after the run.
        /// </summary>
        private DamageEffectController _currentAreaList;
        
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
            if (_skillCoroutine != null) return;
            if (_isOnCooldown) return;
            _isOnCooldown = true;
            StartCooldown();
            _skillCoroutine = StartCoroutine(HandleSkill());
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
            // Captured once, so every round appears at the cast position even if the player moves.
            var currentPlayerTransform = CombatHelper.GetPlayerPositionVector3();
            var defaultCount = 1;
            // Runs Amount plus one rounds, each using skillPrefab[roundIndex], so the array needs
            // at least Amount + 1 entries. Amount 2 gives rounds 0, 1 and 2 and a run of 3 ×
            // delayBetweenRound + delayBeforeStop seconds.
            for (var roundIndex = 0; roundIndex < _skillAttribute.MainAttribute.Amount + defaultCount; roundIndex++)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerGroundShaking, ConstantData.player.transform);
                var currentObject = MasterObjectPoolerHelper.GetNewObject(skillPrefab[roundIndex].name, currentPlayerTransform);
                var currentController = currentObject.GetComponent<DamageEffectController>();
                currentController.Setup(this);
                currentObject.transform.position = currentPlayerTransform;
                _currentAreaList = currentController;
                yield return new WaitForSeconds(delayBetweenRound);
                ClearArea();
            }
            yield return new WaitForSeconds(delayBeforeStop);
            StopExecute();
        }

        private void ClearArea()
        {
            if (_currentAreaList == null) return;
            // Ends the area through its OnEndAnimation call and forgets it, so a second ClearArea
            // does nothing.
            _currentAreaList.OnEndAnimation();
            _currentAreaList = null;
        }

        private void StopExecute()
        {
            // Reached from the end of HandleSkill, this stops the coroutine that is calling it and
            // clears the handle, which allows casting again.
            if (_skillCoroutine != null)
            {
                StopCoroutine(_skillCoroutine);
                _skillCoroutine = null;
            }
            ClearArea();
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
            // Stops any run in progress and ends its current area before the attribute is cleared.
            StopExecute();
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
        }
    }
}
