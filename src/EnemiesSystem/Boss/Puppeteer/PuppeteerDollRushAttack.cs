/*
 * Runs a boss attack that puts pooled doll projectiles on the other positions of the current arena
 * and launches them at the player one at a time. Before each launch it shows an aimed indicator
 * sized to the path past the player, waits, plays the rush animation part way, and then starts the
 * doll moving. The component also acts as each doll's IBulletOwner, so hits reported by the dolls
 * come back to OnHitTarget, which applies scaled damage. Every spawned doll and indicator stays in
 * a list until StopExecute releases them. This happens when the attack ends, when it is stopped
 * from outside, or when the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer {
    public class PuppeteerDollRushAttack : MonoBehaviour, IAttackBehavior, IBulletOwner {
        #region Runtime
        /// <summary>
        /// Dolls spawned in this run, in launch order; StopExecute releases them and clears the
        /// list.
        /// </summary>
        private List<PuppeteerDollRushController> _currentAttackList = new List<PuppeteerDollRushController>();
        /// <summary>
        /// Indicators shown in this run; StopExecute releases them and clears the list.
        /// </summary>
        private List<CombatSystem.CombatIndicatorController> _currentIndicatorList = new List<CombatSystem.CombatIndicatorController>();
        #endregion
        #region Settings
        /// <summary>
        /// Fraction of the start animation to wait before spawning. The remainder is waited
        /// afterwards, so the two waits add up to the full animation length.
        /// </summary>
        private float _animationStartScale = .69f;
        /// <summary>
        /// Fraction of the rush animation that plays before a doll starts moving; the same fraction
        /// is added to the indicator's duration.
        /// </summary>
        private float _animationScale = .5f;
        #endregion
        #region Dash
        [Header("Dash"), SerializeField] 
        private float delayBeforeSpawn;
        [SerializeField] private float delayAfterSpawn;
        [SerializeField] private float delayBeforeFinish;
        [SerializeField] private GameObject attackPrefab;
        /// <summary>
        /// Number of dolls; each one takes the next entry of the arena's other-position array in
        /// order.
        /// </summary>
        [SerializeField] private int count;
        [SerializeField] private float delayBetweenAttack;
        [SerializeField] private float damage;
        /// <summary>
        /// Distance the path extends beyond the player, used both for the indicator's length and
        /// for the doll's travel time.
        /// </summary>
        [SerializeField] private float addDistance;
        #endregion
        #region  Indidcator
        [Space, Header("Indicator"), SerializeField]
        private GameObject indicator;
        /// <summary>
        /// Multiplier on the indicator's local scale, separate from the length passed to
        /// SetupIndicatorSize.
        /// </summary>
        [SerializeField] private float indicatorSize;
        #endregion
        #region Component
        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        private PuppeteerArenaController _arenaController;
        #endregion
        private Coroutine _attackingSequence;
        private bool _isAttacking;
        #region  Unity
        public void Setup(PuppeteerAttackController attackController, PuppeteerAnimationController animationController, PuppeteerArenaController arenaController) {
            _attackController = attackController;
            _animationController = animationController;
            _arenaController = arenaController;
        }

        public void Execute() {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence() {
            yield return new WaitForSeconds(delayBeforeSpawn);
            _animationController.PlayAnimation(PuppeteerAnimationEnum.DollRushStart);
            float startDuration = _animationController.GetAnimationLength(PuppeteerAnimationEnum.DollRushStart);
            // Example: a 2 s start animation waits 1.38 s here and 0.62 s after the dolls spawn.
            yield return new WaitForSeconds(startDuration * _animationStartScale);
            Vector3[] otherPosition = _arenaController.GetOtherPositionInCurrentArena();
            for (int index = 0; index < count; index++) {
                Vector3 position = otherPosition[index];
                PuppeteerDollRushController dollRushController = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, position).GetComponent<PuppeteerDollRushController>();
                // Passing this as the owner routes each doll's hits back to OnHitTarget.
                dollRushController.Setup(this);
                _currentAttackList.Add(dollRushController);
            }
            yield return new WaitForSeconds(startDuration * (1 - _animationStartScale));
            _animationController.PlayAnimation(PuppeteerAnimationEnum.Idle);
            foreach (PuppeteerDollRushController dollRushController in _currentAttackList) {
                // Ends the loop if the attack was marked as stopped before this doll's turn.
                if (!_isAttacking) {
                    yield break;
                }
                Vector2 playerPosition = CombatSystem.CombatHelper.GetPlayerPositionVector2();
                // The unit vector from the doll to the player, scaled by addDistance, moves the
                // aim point past the player. For example, a doll at (0,0), the player at (3,4) and
                // addDistance 2 give an offset of (1.2,1.6), an aim point of (4.2,5.6) and a
                // distance of 7.
                Vector2 addDistanceVector2 = (playerPosition - (Vector2)dollRushController.transform.position).normalized * addDistance;
                Vector2 currentPosition = dollRushController.transform.position;
                float distance = Vector2.Distance(dollRushController.transform.position, playerPosition + addDistanceVector2);
                // Rotation toward the player's current position, shared by the indicator and the
                // doll so both point the same way.
                Quaternion rotation = CombatSystem.CombatHelper.GetRotationToTarget(dollRushController.transform.position, CombatSystem.CombatHelper.GetPlayerPositionVector2());
                GameObject indicatorGameObject = MasterObjectPoolerHelper.GetNewObject(indicator.name, currentPosition);
                indicatorGameObject.transform.rotation = rotation;
                float duration = _animationController.GetAnimationLength(PuppeteerAnimationEnum.DollRushAction);
                CombatSystem.CombatIndicatorController indicatorController = indicatorGameObject.GetComponent<CombatSystem.CombatIndicatorController>();
                indicatorGameObject.transform.localScale *= indicatorSize;
                indicatorController.SetupIndicatorSize(distance);
                // The indicator lasts until launch: the wait before the animation plus the part of
                // the animation played before the doll moves. For example, delayBetweenAttack 1
                // and a 0.8 s rush animation give 1 + 0.4 = 1.4 s.
                indicatorController.SetupIndicator(delayBetweenAttack + (duration * _animationScale), true);
                _currentIndicatorList.Add(indicatorController);
                dollRushController.SetRotation(rotation);
                yield return new WaitForSeconds(delayBetweenAttack);
                _animationController.PlayAnimation(PuppeteerAnimationEnum.DollRushAction);
                yield return new WaitForSeconds(duration * _animationScale);
                // Direction was fixed by SetRotation above, but StartMoving samples the player's
                // position again to work out the travel time.
                dollRushController.StartMoving(addDistance);
                yield return new WaitForSeconds(duration * (1 - _animationScale));
                _animationController.PlayAnimation(PuppeteerAnimationEnum.Idle);
            }
            yield return new WaitForSeconds(delayBeforeFinish);
            OnFinishAttack();
        }

        private void OnFinishAttack() {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Releases every tracked indicator and doll back to the pool, so nothing from an
        /// interrupted run stays on screen.
        /// </summary>
        public void StopExecute() {
            if (_attackingSequence != null) {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            foreach (CombatSystem.CombatIndicatorController indicatorController in _currentIndicatorList) {
                indicatorController.Release();
            }
            _currentIndicatorList.Clear();
            foreach (PuppeteerDollRushController dollRushController in _currentAttackList) {
                dollRushController.Release();
            }
            _currentAttackList.Clear();
            _isAttacking = false;
        }
        #endregion

        public bool GetIsAttacking() {
            return _isAttacking;
        }

        /// <summary>
        /// Ignores inactive targets and any target without an IActor that can take damage right
        /// now. Otherwise it applies damage scaled by the BossDamage corruption percentage, in the
        /// same way as the shot attack.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0) {
            if (!targetGameObject.gameObject.activeSelf) {
                return;
            }
            CombatSystem.IActor actor = targetGameObject.gameObject.GetComponent<CombatSystem.IActor>();
            if (actor == null || !actor.CanTakeDamage()) {
                return;
            }
            actor.ReceiveDamage(damage * (1 + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet) {}

        /// <summary>
        /// Does no cleanup outside play mode, or before Setup has supplied the attack controller.
        /// </summary>
        private void OnDisable() {
            if (!Application.isPlaying) {
                return;
            }
            if (_attackController != null) {
                StopExecute();
            }
        }
    }
}
