/*
 * Teleports the boss to a random spot in the current arena slot. It plays Teleport, hides all
 * child sprites and colliders, warps the NavMeshAgent, shows them again, and plays TeleportReverse
 * before idling for delayFinishDuration. Execute runs the sequence and then asks the attack
 * controller for the next attack, while SpecialExecute runs it without that hand-off.
 * GetStagePlayDuration adds up the same three waits the coroutine uses, so a caller can wait out a
 * teleport it triggered.
 */
using System.Collections;
using AudioSystem;
using UnityEngine;
using UnityEngine.AI;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerStagePlayAttack : MonoBehaviour,IAttackBehavior
    {
        [Header("Dash")]
        [SerializeField] private float delayFinishDuration;

        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        private PuppeteerArenaController _arenaController;
        private Coroutine _attackingSequence;
        
        private bool _isAttacking;
        private NavMeshAgent _navMeshAgent;

        /// <summary>
        /// Collected once in Awake from all children, so children added later are not toggled.
        /// </summary>
        private Collider2D[] _collider2DList;
        private SpriteRenderer[] _spriteRendererList;
        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            
            _collider2DList = GetComponentsInChildren<Collider2D>();
            _spriteRendererList = GetComponentsInChildren<SpriteRenderer>();
        }

        public void Setup(PuppeteerAttackController attackController, PuppeteerAnimationController animationController, 
            PuppeteerArenaController arenaController)
        {
            _attackController = attackController;
            _animationController = animationController;
            _arenaController = arenaController;
        }
        
        public void Execute()
        {
            _isAttacking = true;

            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        /// <summary>
        /// After the sequence ends, _isAttacking stays true and the agent stays disabled until
        /// someone calls StopExecute.
        /// </summary>
        public void SpecialExecute()
        {
            _isAttacking = true;

            _attackingSequence = StartCoroutine(StartAttackingSequence(true));
        }
        
        private IEnumerator StartAttackingSequence(bool isNotTriggerOnFinishAttack = false)
        {
            // Disabled so the agent does not move the boss during the teleport; Warp below
            // repositions it directly.
            _navMeshAgent.enabled = false;
            
            _animationController.PlayAnimation(PuppeteerAnimationEnum.Teleport);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.Teleport));
            
            SetActiveSprite(false);
            // The arena controller's current slot is passed back to pick a position inside that
            // slot.
            var randomArenaSlot = _arenaController.GetCurrentIndex();
            _navMeshAgent.Warp(_arenaController.GetRandomPositionInCurrentArena(randomArenaSlot));
            SetActiveSprite(true);
            
            _animationController.PlayAnimation(PuppeteerAnimationEnum.TeleportReverse);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(PuppeteerAnimationEnum.TeleportReverse));
            
            _animationController.PlayAnimation(PuppeteerAnimationEnum.Idle);

            yield return new WaitForSeconds(delayFinishDuration);

            // SpecialExecute stops here and does not call OnFinishAttack.
            if (isNotTriggerOnFinishAttack)
            {
                yield break;
            }
            OnFinishAttack();
        }

        private void SetActiveSprite(bool isActive)
        {
            foreach (var t in _collider2DList)
            {
                t.enabled = isActive;
            }
            
            foreach (var t in _spriteRendererList)
            {
                t.enabled = isActive;
            }
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            
            _isAttacking = false;
            _navMeshAgent.enabled = true;
            // Ensures the sprites and colliders end up enabled however the attack ended.
            SetActiveSprite(true);
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        /// <summary>
        /// Example: Teleport 0.5 s, TeleportReverse 0.5 s and delayFinishDuration 1 s give 2 s,
        /// matching the coroutine's total wait.
        /// </summary>
        public float GetStagePlayDuration()
        {
            return _animationController.GetAnimationLength(PuppeteerAnimationEnum.Teleport) +
                   _animationController.GetAnimationLength(PuppeteerAnimationEnum.TeleportReverse) +
                   delayFinishDuration;
        }
        
        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            
        }

        private void OnDisable()
        {
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
