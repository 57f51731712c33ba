/*
 * Launches a single pooled bullet from the owner, aimed at the player and then turned half a
 * circle. A temporary child object is used only to turn the direction to the player into a
 * rotation, and is destroyed right after. Execute runs the coroutine, which finishes by stopping
 * itself and calling SetNextAttack on the controller supplied through Setup.
 */
using System.Collections;
using BulletSystem;
using CombatSystem;
using EnemiesSystem.Boss;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerBoomerang : MonoBehaviour, IAttackBehavior
    {
        [SerializeField]
        private GameObject skillPrefab;
        
        [SerializeField]
        private int delayAfterMoveSetCompleteBeatQuarter;
        
        [SerializeField]
        private int delayBeforeTurnBackBeatQuarter;
        
        private IAttackController _attackController;
        private Coroutine _attackingSequence;
        private float _currentDamage;

        private bool _isAttacking = false;

        public void Setup(IAttackController attackController)
        {
            _attackController = attackController;
        }

        public void SetCurrentDamage(float damage)
        {
            _currentDamage = damage;
        }

        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }
        
        private IEnumerator StartAttackingSequence()
        {

            // Scratch object: setting its up vector is an easy way to turn a direction into a
            // rotation.
            var newGameObject = new GameObject();
            newGameObject.transform.SetPositionAndRotation(transform.position, transform.rotation);
            newGameObject.transform.SetParent(transform);
                
            var playerPositionVector2 = CombatHelper.GetPlayerPositionVector2();
            var direction = playerPositionVector2 - (Vector2)newGameObject.transform.position;
            // Points the scratch object's up axis at the player.
            newGameObject.transform.up = direction;

            var rotationAfterTurn = newGameObject.transform.rotation;
            
            var bulletObjectDash = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
            var bulletControllerDash = bulletObjectDash.GetComponent<EnemyBulletController>();
            bulletControllerDash.SetupEnemyBullet(_currentDamage, Vector2.zero, Vector2.zero, 3);
            bulletObjectDash.transform.position = transform.position;
            bulletObjectDash.transform.rotation = rotationAfterTurn;

            // Destroy takes effect at the end of the frame, and the needed rotation was already
            // copied out.
            Destroy(newGameObject);
            bulletControllerDash.SetLockMovement(true);
            // Adds 180 degrees on z. Example: with the player straight above, the facing is z 0,
            // so the bullet ends at z 180, facing straight down and away from the player.
            bulletObjectDash.transform.rotation =  Quaternion.Euler(bulletObjectDash.transform.rotation.eulerAngles + new Vector3(0f,0f,180f));
            bulletControllerDash.SetLockMovement(false);
            
            // This is reached before the first yield, so the controller is told to advance inside
            // the StartCoroutine call in Execute.
            OnFinishAttack();
            yield return null;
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
        }
        
        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        /// <summary>
        /// Stops a running sequence on disable; the controller is not asked for the next attack.
        /// </summary>
        private void OnDisable()
        {
            StopExecute();
        }
    }
}
