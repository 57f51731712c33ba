/*
 * Runs a boss attack in which the boss teleports to random points of the current arena and fires a
 * ring of pooled bullets after each hop. Setup must supply the attack, animation and arena
 * controllers before Execute, because the coroutine reads all three. Each round waits out the
 * teleport animation, warps the NavMeshAgent, plays the reverse animation and then shoots. After
 * the rounds the boss returns to idle, waits, and hands control back through SetNextAttack.
 * StopExecute restores the agent, the alpha and the colliders, whether the attack finished or was
 * interrupted.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using UnityEngine.AI;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer {
    public class PuppeteerControlShotAttack : MonoBehaviour, IAttackBehavior {
        #region Dash
        [Header("Dash"), SerializeField] private GameObject bulletPrefab;
        [SerializeField] private float damage;
        /// <summary>
        /// Number of teleport-and-shoot rounds; zero goes straight from the start animation to the
        /// closing animation.
        /// </summary>
        [SerializeField] private int roundCount;
        [SerializeField] private float delay;
        /// <summary>
        /// Bullets per ring, spread evenly over 360 degrees by ShootBullet.
        /// </summary>
        [SerializeField] private int bulletCount;
        /// <summary>
        /// Z rotation in degrees of the first bullet in each ring; the others follow at equal steps
        /// from it.
        /// </summary>
        [SerializeField] private float startAngle;
        /// <summary>
        /// Spawn point of every bullet, also passed to each bullet as its start position.
        /// </summary>
        [SerializeField] private GameObject positionRef;
        [Header("Dash"), SerializeField] private float fadeOutDuration;
        [SerializeField] private float fadeInDuration;
        /// <summary>
        /// Idle pause after the closing animation before the attack reports that it is finished.
        /// </summary>
        [SerializeField] private float delayFinishDuration;
        #endregion
        #region  Component
        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        private PuppeteerArenaController _arenaController;
        #endregion
        /// <summary>
        /// Handle of the running sequence, kept so StopExecute can stop it; null when no sequence
        /// is stored.
        /// </summary>
        private Coroutine _attackingSequence;
        private bool _isAttacking;
        private NavMeshAgent _navMeshAgent;
        private Collider2D[] _collider2DList;
        private SpriteRenderer[] _spriteRendererList;

        #region  Unity
        /// <summary>
        /// Caches the agent and every Collider2D and SpriteRenderer under this object once, so
        /// SetActiveSprite can toggle them each round without searching again.
        /// </summary>
        private void Awake() {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _collider2DList = GetComponentsInChildren<Collider2D>();
            _spriteRendererList = GetComponentsInChildren<SpriteRenderer>();
        }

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
            // The agent stays off for the whole sequence so it does not steer while the boss is
            // being warped; StopExecute turns it back on.
            _navMeshAgent.enabled = false;
            _animationController.PlayAnimation(PuppeteerAnimationEnum.TeleportShootStart);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.TeleportShootStart));
            for (int roudIndex = 0; roudIndex < roundCount; roudIndex++) {
                _animationController.PlayAnimation(PuppeteerAnimationEnum.TeleportShootTp);
                yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.TeleportShootTp));
                // Colliders are disabled just before the warp and enabled again right after it.
                SetActiveSprite(false);
                int currentIndex = _arenaController.GetCurrentIndex();
                // Warp places the agent directly on the chosen point instead of pathing there. The
                // arena index is read every round, so each point comes from whichever arena is
                // current at that moment.
                _navMeshAgent.Warp(_arenaController.GetRandomPositionInCurrentArena(currentIndex));
                SetActiveSprite(true);
                _animationController.PlayAnimation(PuppeteerAnimationEnum.TeleportShootTpReverse);
                yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.TeleportShootTpReverse));
                // The ring is fired after the reverse teleport animation, so the bullets leave
                // from the new position.
                ShootBullet();
            }
            _animationController.PlayAnimation(PuppeteerAnimationEnum.TeleportShootStartReverse);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.TeleportReverse));
            _animationController.PlayAnimation(PuppeteerAnimationEnum.Idle);
            yield return new WaitForSeconds(delayFinishDuration);
            OnFinishAttack();
        }

        /// <summary>
        /// Sets enabled on every cached Collider2D to isActive, and sets every cached
        /// SpriteRenderer to enabled.
        /// </summary>
        private void SetActiveSprite(bool isActive) {
            foreach (Collider2D collider2D in _collider2DList) {
                collider2D.enabled = isActive;
            }
            foreach (SpriteRenderer spriteRenderer in _spriteRendererList) {
                spriteRenderer.enabled = true;
            }
        }

        private void ShootBullet() {
            // Example: bulletCount 8 gives an angleStep of 45, so with startAngle 10 the bullets
            // face 10, 55, 100 … 325 degrees. With bulletCount 0 the loop does not run and no
            // bullets are made.
            float angleStep = 360f / bulletCount;
            for (int index = 0; index < bulletCount; index++) {
                // Bullets are taken from the pool by the prefab's name.
                GameObject bullet = MasterObjectPoolerHelper.GetNewObject(bulletPrefab.name, positionRef.transform.position);
                bullet.transform.rotation = Quaternion.Euler(new Vector3(0, 0, startAngle + (angleStep * index)));
                
                // Damage grows by the current BossDamage corruption value, read as a percentage.
                // For example, damage 10 with a corruption value of 25 gives 10 × 1.25 = 12.5. The
                // target is the player's position at the moment of firing.
                bullet.GetComponent<BulletSystem.EnemyBulletController>()
                    .SetupEnemyBullet(damage * (1 + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f), positionRef.transform.position, CombatSystem.CombatHelper.GetPlayerPositionVector2(), 3f);
            }
            AudioController.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossSmallFireball, transform);
        }

        /// <summary>
        /// Cleans up first and only then asks for the next attack, so that attack starts with the
        /// agent, alpha and colliders already restored.
        /// </summary>
        private void OnFinishAttack() {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Works whether or not a sequence is running: the coroutine is stopped only when a handle
        /// is stored, and the resets that follow always run.
        /// </summary>
        public void StopExecute() {
            if (_attackingSequence != null) {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            _isAttacking = false;
            _navMeshAgent.enabled = true;
            _animationController.SetAlphaLeanTween(0, 1, 0);
            SetActiveSprite(true);
        }

        public bool GetIsAttacking() {
            return _isAttacking;
        }
        
        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet) {}

        /// <summary>
        /// Stops the attack on disable only after Setup has supplied the controllers, since
        /// StopExecute uses the animation controller.
        /// </summary>
        private void OnDisable() {
            if (_attackController != null) {
                StopExecute();
            }
        }
        #endregion
    }
}
