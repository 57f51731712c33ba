/*
 * Teleports the lich to a random point teleportArriveRadius away from the player. Execute starts a
 * coroutine that picks the destination, plays the start animation for half of teleportDuration,
 * warps the NavMeshAgent, and plays the end animation for the other half. It then idles and hands
 * control back to the attack controller. ResetParameters re-enables the collider and sets the
 * shadow alpha to 0.4 both on enable and when StopExecute finds a running sequence.
 */
using CombatSystem;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Utilities;
using Random = UnityEngine.Random;

namespace EnemiesSystem.Boss.Lich
{
    public class LichTeleportBehavior : MonoBehaviour, IAttackBehavior
    {
        private IAttackController _attackController;

        private UnityEngine.AI.NavMeshAgent _agent;
        private LichAnimationController _animationController;

        [SerializeField] private Collider2D collider2D;
        [SerializeField] private SpriteRenderer shadowSprite;
        [SerializeField] private float teleportArriveRadius;
        [SerializeField] private float teleportDuration;

        private Coroutine _teleportSequenceCoroutine;

        private bool _isAttacking;
        
        private void Awake()
        {
            _agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        }

        private void OnEnable()
        {
            ResetParameters();
        }

        public void Setup(IAttackController attackController, LichAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _teleportSequenceCoroutine = StartCoroutine(TeleportSequence());
        }

        private IEnumerator TeleportSequence()
        {
            // The destination is fixed before the animation, so player movement during the first
            // half is not followed.
            Vector2 targetPosition = FindTeleportPosition();
            _animationController.PlayAnimation(LichAnimationEnum.TeleportStart, teleportDuration / 2);
            yield return new WaitForSeconds(teleportDuration / 2);
            // Warp places the agent directly at the target instead of pathing there.
            _agent.Warp(targetPosition);
            _animationController.PlayAnimation(LichAnimationEnum.TeleportEnd, teleportDuration / 2);
            yield return new WaitForSeconds(teleportDuration / 2);
            
            _animationController.PlayAnimation(LichAnimationEnum.Idle, -1f);
            // This runs while the coroutine handle is still set, so StopExecute also calls
            // ResetParameters on a normal finish.
            ArriveAtLocation();
            _teleportSequenceCoroutine = null;
        }

        private Vector2 FindTeleportPosition()
        {
            // With the player dead, the lich teleports to the world origin.
            if (ConstantData.CurrentPlayerState == CharacterState.Dead)
            {
                return Vector2.zero;
            }
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();
            // A random direction around the player, normalized to unit length.
            Vector2 randomDirection = Random.insideUnitCircle.normalized;
            // A zero sample stays zero after normalizing, which would put the lich on the player's
            // position.
            return playerPosition + randomDirection * teleportArriveRadius;
        }

        private void ArriveAtLocation()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            if (_teleportSequenceCoroutine != null)
            {
                StopCoroutine(_teleportSequenceCoroutine);
                _teleportSequenceCoroutine = null;
                // The collider and shadow are reset only when a sequence was actually running.
                ResetParameters();
            }
            _isAttacking = false;
        }

        private void ResetParameters()
        {
            collider2D.enabled = true;
            shadowSprite.color = new Color(0, 0, 0, 0.4f);
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        private void OnDisable()
        {
            // StopExecute runs only once Setup has assigned a controller.
            if(_attackController != null)
                StopExecute();
        }
    }
}
