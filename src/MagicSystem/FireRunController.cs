/*
 * Spawns a pooled fire object beside the player on each cast and releases it after a set lifetime.
 * Several objects can be alive at once. Each spawned object is queued together with the id of its
 * own release timer, and the timer callback releases the head of the queue. Cooldown handling
 * follows the same pattern as the other skill controllers. ResetVariable cancels all pending
 * timers and then releases whatever is still alive.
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
    public class FireRunController : MonoBehaviour, IPlayerSkill, IBulletOwner
    {
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private Vector2 offSet;
        [SerializeField] private float defaultDuration;
        private EffectOnCollideController _effectOnCollideController;
        private SkillAttribute _skillAttribute;
        private int _cooldownLeanTweenId;
        private bool _isOnCooldown;
        /// <summary>
        /// Kept in step with _leanTweenList: the n-th object here belongs to the n-th timer id
        /// there.
        /// </summary>
        private Queue<GameObject> _childList = new();
        private Queue<int> _leanTweenList = new();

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

        private void HandleSkill()
        {
            var currentChildObject = MasterObjectPoolerHelper.GetNewObject(skillPrefab.name, CombatHelper.GetPlayerPositionVector2() + offSet);
            currentChildObject.GetComponent<DamageEffectController>().Setup(this);
            
            // Multiplies the object's current scale by Size instead of setting it.
            currentChildObject.transform.localScale *= _skillAttribute.MainAttribute.Size;
            _childList.Enqueue(currentChildObject);
            // Lifetime is defaultDuration times Amount; 1.5 times 4 gives 6 seconds. The callback
            // does not capture this object; it releases whatever is at the head of the queue and
            // drops the matching timer id.
            _leanTweenList.Enqueue(LeanTween.delayedCall(defaultDuration * _skillAttribute.MainAttribute.Amount,()=>
            {
                _childList.Dequeue().GetComponent<PoolableMonoBehaviour>().Release();
                _leanTweenList.Dequeue();
            }).id);
            
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPlayerFireRun, ConstantData.player.transform);
        }

        private void ClearList()
        {
            // Timers are cancelled before the queues are cleared, so none of them fires later and
            // dequeues from an empty queue, which would throw.
            foreach (var leanTweenId in _leanTweenList)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(leanTweenId);
            }
            _leanTweenList.Clear();
            foreach (var gameObjects in _childList)
            {
                gameObjects.GetComponent<PoolableMonoBehaviour>().Release();
            }
            _childList.Clear();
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
            _skillAttribute = null;
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownLeanTweenId);
            _isOnCooldown = false;
            // Releases every fire object still alive so none stays in the scene after the skill is
            // removed.
            ClearList();
        }
    }
}
