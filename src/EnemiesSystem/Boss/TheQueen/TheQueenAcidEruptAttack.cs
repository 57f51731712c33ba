/*
 * Spawns a scattered set of acid areas around the boss. Execute starts a coroutine that plays the
 * erupt animation and picks one random angle slot and one random distance band per area. At each
 * spot it places a pooled indicator and schedules a LeanTween delayed call that turns the spot
 * into a pooled damage area after delayBeforeAttack. Each area gets this component as owner, so
 * hits come back through OnHitTarget. After the same delay plus delayAfterMoveSetComplete, the
 * coroutine calls StopExecute and asks the attack controller for the next attack. StopExecute,
 * also run from OnDisable once Setup has run, cancels pending tweens and releases the queued
 * indicators.
 */
using System.Collections.Generic;
using CombatSystem;
using DataManagerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenAcidEruptAttack : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Tentacle")]
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayAfterMoveSetComplete;
        /// <summary>
        /// Number of acid areas per cast; both random index lists must hold at least this many
        /// entries, because the spawn loop reads them by index up to areaCount - 1.
        /// </summary>
        [SerializeField] private int areaCount;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;
        /// <summary>
        /// Angular step in degrees between possible spawn directions; it also sets how many
        /// direction slots exist.
        /// </summary>
        [SerializeField] private float minAngle;
        /// <summary>
        /// Number of equal-width distance bands between minDistance and maxDistance.
        /// </summary>
        [SerializeField] private int differentDistanceCount;

        [Header("Area")]
        [SerializeField] private GameObject areaPrefab;
        [SerializeField] private Vector2 areaScale;
        [SerializeField] private float areaDamage;

        [Space]
        [Header("Indicator")]
        [SerializeField] private GameObject areaIndicator;
        [SerializeField] private Vector2 areaIndicatorScale;

        private TheQueenAnimationController _animationController;
        private IAttackController _attackController;

        private Coroutine _attackingSequence;
        private bool _isAttacking;

        /// <summary>
        /// Ids of pending spawn calls, in scheduling order, so StopExecute can cancel the ones that
        /// have not fired yet.
        /// </summary>
        private List<int> _leanTweenList = new();
        /// <summary>
        /// Indicators whose area has not spawned yet, in the same order as the pending tween ids.
        /// </summary>
        private Queue<CombatIndicatorController> _areaIndicatorQueue = new();
        private Queue<CombatIndicatorController> _explodeIndicatorQueue = new();
        private List<DamageEffectController> _currentDamageEffectControllerList = new();

        /// <summary>
        /// Must run before Execute, which uses the animation controller. OnDisable treats a
        /// non-null attack controller as the sign that Setup has run.
        /// </summary>
        public void Setup(IAttackController attackController, TheQueenAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            // Facing is locked for the whole cast and unlocked again in StopExecute.
            _animationController.SetEnableFlip(false);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private System.Collections.IEnumerator StartAttackingSequence()
        {
            _animationController.PlayAnimation(TheQueenAnimationEnum.AcidErupt, delayBeforeAttack);
            Vector3 currentPosition = transform.position;

            // Slot count is 360 divided by the step, truncated toward zero. A 30° step gives 12
            // slots (0°, 30° … 330°), and a 25° step gives 14, since 14.4 is truncated.
            int totalAngleCount = (int)(360 / minAngle);

            List<int> angleList = RandomHelper.GetRandomIntList(0, totalAngleCount, areaCount);
            List<int> distanceDifferentList = RandomHelper.GetRandomIntList(0, differentDistanceCount, areaCount);

            // Width of one distance band. For example, min 2, max 6 and 4 bands give 1, so band
            // index k puts an area at radius 2 + k.
            float distanceDifferent = (maxDistance - minDistance) / differentDistanceCount;

            for (int i = 0; i < areaCount; i++)
            {
                Vector2 newPosition;
                // Sine for x and cosine for y puts slot 0 straight above the boss and turns
                // clockwise. With a 30° step, slot 3 is 90°, which places the area directly to the
                // right at the chosen radius.
                newPosition.x = currentPosition.x + (minDistance + distanceDifferentList[i] * distanceDifferent) * Mathf.Sin(angleList[i] * minAngle * Mathf.Deg2Rad);
                newPosition.y = currentPosition.y + (minDistance + distanceDifferentList[i] * distanceDifferent) * Mathf.Cos(angleList[i] * minAngle * Mathf.Deg2Rad);

                // The indicator scale is multiplied onto the pooled object's current scale rather
                // than assigned outright.
                GameObject indicator = MasterObjectPoolerHelper.GetNewObject(areaIndicator.name, newPosition);
                indicator.transform.localScale = new Vector3(indicator.transform.localScale.x * areaIndicatorScale.x, indicator.transform.localScale.y * areaIndicatorScale.y, indicator.transform.localScale.z);
                CombatIndicatorController indicatorController = indicator.GetComponent<CombatIndicatorController>();
                // The indicator's lifetime matches the delay before its area spawns.
                indicatorController.SetupIndicator(delayBeforeAttack, true);
                _areaIndicatorQueue.Enqueue(indicatorController);

                // newPosition is declared inside the loop, so each callback captures its own spot.
                // Every callback has the same delay, so they fire in the order they were
                // scheduled. That order is why removing the first tween id and dequeuing the front
                // indicator drops the entries that belong to this callback.
                int id = LeanTween.delayedCall(delayBeforeAttack, () =>
                {
                    _leanTweenList.RemoveAt(0);

                    _areaIndicatorQueue.Dequeue();

                    GameObject newArea = MasterObjectPoolerHelper.GetNewObject(areaPrefab.name, newPosition);
                    newArea.transform.localScale = new Vector3(newArea.transform.localScale.x * areaScale.x, newArea.transform.localScale.y * areaScale.y, newArea.transform.localScale.z);
                    newArea.GetComponent<DamageEffectController>().Setup(this);
                }).id;
                _leanTweenList.Add(id);
            }

            // The coroutine waits the same delay as the spawn calls, so the idle animation and the
            // sound line up with the areas appearing.
            yield return new WaitForSeconds(delayBeforeAttack);

            _animationController.PlayAnimation(TheQueenAnimationEnum.Idle);

            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxAntQueenBossToxicGas, transform);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

        /// <summary>
        /// Releases only the indicators still queued, which are those whose area has not been
        /// spawned, and then empties both queues.
        /// </summary>
        private void ClearIndicator()
        {
            foreach (var indicator in _areaIndicatorQueue)
            {
                indicator.Release();
            }

            _areaIndicatorQueue.Clear();

            foreach (var ind in _explodeIndicatorQueue)
            {
                ind.Release();
            }

            _explodeIndicatorQueue.Clear();
        }

        /// <summary>
        /// Resets this attack before SetNextAttack, so the next attack starts from a cleared state.
        /// </summary>
        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Safe to call mid-cast. It stops the coroutine, cancels pending spawn calls so no area
        /// appears later, and releases the remaining indicators. The effect list is iterated over a
        /// copy, so the loop stays valid even if the list changes during Release.
        /// </summary>
        public void StopExecute()
        {
            if (_attackingSequence is not null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            foreach (var damageEffectController in new List<DamageEffectController>(_currentDamageEffectControllerList))
            {
                if (damageEffectController.gameObject.activeInHierarchy)
                {
                    damageEffectController.Release();
                }
            }

            _currentDamageEffectControllerList.Clear();

            foreach (int id in _leanTweenList)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(id);
            }
            _leanTweenList.Clear();
            ClearIndicator();

            _animationController.SetEnableFlip(true);
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        /// <summary>
        /// Only damageIndex 0 deals damage. Damage is scaled by the boss-damage corruption
        /// percentage: areaDamage 20 with corruption 50 gives 20 × 1.5 = 30.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex=0)
        {
            IActor target = targetGameObject.GetComponent<IActor>();
            if (target is null) return;
            if (!target.CanTakeDamage()) return;

            if(damageIndex == 0) target.ReceiveDamage(areaDamage * (1f + ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        /// <summary>
        /// Skipped when Setup never ran, because StopExecute needs the animation controller.
        /// </summary>
        private void OnDisable()
        {
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
