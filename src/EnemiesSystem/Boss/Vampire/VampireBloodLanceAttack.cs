/*
 * Blood lance barrage. Awake builds a ring of projectileCount spawn points as children of a pivot.
 * During the attack the pivot is eased each frame toward the rotation CombatHelper gives from the
 * player's position to the boss's. SpawnAttack fires a homing bullet from a random ring point and
 * schedules itself again through LeanTween. This repeats every delayBetweenProjectile until the
 * sequence cancels the chain after attackDuration. The end animation, idle and a final delay
 * follow, and then SetNextAttack hands over to the next attack.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using FactorySystem;
using CombatSystem;
using UnityEngine;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireBloodLanceAttack : MonoBehaviour, IAttackBehavior
    {
        [Header("Charge Attack")]
        [SerializeField]
        private float damage;
        [SerializeField]
        private GameObject attackPrefab;
        [SerializeField]
        private float delayBetweenProjectile;
        [SerializeField]
        private float startDistance;
        [SerializeField]
        private float rotateSpeed;
        [SerializeField]
        private float delayBeforeAttack;
        [SerializeField]
        private float attackDuration;
        [SerializeField]
        private float delayAfterMoveSetComplete;
        [SerializeField]
        private int projectileCount;
        [SerializeField]
        private GameObject startPointPrefab;
        [SerializeField]
        private float startPointScale;

        private List<GameObject> _startPositionList = new List<GameObject>();
        
        private VampireAnimationController _animationController;
        private IAttackController _attackController;
        
        private Coroutine _attackingSequence;
        private bool _isAttacking;
        private bool _isRotating;
        
        private int _spawningLeanTweenId;
        
        private GameObject _rotateRef;

        private void Awake()
        {
            _rotateRef = new GameObject();
            _rotateRef.transform.SetParent(transform);
            _rotateRef.transform.localPosition = Vector3.zero;
            _rotateRef.name = "bloodLanceRotateRef";

            // Even spacing around the ring. projectileCount 8 gives 45°, placing points at 0°,
            // 45°, … 315°.
            float angle = 360f / projectileCount;
            
            for (int i = 0; i < projectileCount; i++)
            {
                GameObject startPosition = new GameObject();
                startPosition.transform.SetParent(_rotateRef.transform);
                // Each point's x and y scale is multiplied by startPointScale.
                startPosition.transform.localScale = new Vector3(startPosition.transform.localScale.x * startPointScale, 
                    startPosition.transform.localScale.y * startPointScale, startPosition.transform.localScale.z);
                startPosition.transform.localPosition = Vector3.zero;
                // Each point is rotated by its own angle first, so the Translate below pushes it
                // startDistance outward along that angle.
                startPosition.transform.rotation *= Quaternion.Euler(new Vector3(0f, 0f, angle * i));
                startPosition.transform.Translate(startPosition.transform.up * startDistance, Space.World);
                _startPositionList.Add(startPosition);
            }
        }

        public void Setup(IAttackController attackController, VampireAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            // Flipping is allowed here, unlike during the frenzy slash.
            _animationController.SetEnableFlip(true);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            yield return new WaitForSeconds(delayBeforeAttack);

            _animationController.PlayAnimation(VampireAnimationEnum.LanceStart);

            yield return new WaitForSeconds(_animationController.GetAnimationLength(VampireAnimationEnum.LanceStart));
            
            _animationController.PlayAnimation(VampireAnimationEnum.LanceLoop);
            
            // Snapping the pivot to the target rotation first means the Update lerp starts already
            // aligned.
            _rotateRef.transform.rotation = GetRotation();
            SetRotating(true);

            // Fires the first lance at once. Each SpawnAttack schedules the next, so the chain
            // runs until the tween is cancelled below.
            SpawnAttack();
            
            yield return new WaitForSeconds(attackDuration);
            
            // Only the latest scheduled call's id is kept. Cancelling it ends the chain, because
            // each call schedules exactly one successor.
            LeanTweenHelper.CheckAndCancelLeanTween(_spawningLeanTweenId);
            
            SetRotating(false);
            // Cleared before the end animation, so GetIsAttacking already reports false during the
            // wind-down.
            _isAttacking = false;
            
            _animationController.PlayAnimation(VampireAnimationEnum.LanceEnd);
            
            yield return new WaitForSeconds(_animationController.GetAnimationLength(VampireAnimationEnum.LanceEnd));
            
            _animationController.PlayAnimation(VampireAnimationEnum.Idle);
            
            yield return new WaitForSeconds(delayAfterMoveSetComplete);
            
            OnFinishAttack();
        }

        /// <summary>
        /// The ring points are only active while the pivot is rotating.
        /// </summary>
        private void SetRotating(bool rotating)
        {
            _isRotating = rotating;

            foreach (GameObject startPosition in _startPositionList)
            {
                startPosition.gameObject.SetActive(rotating);
            }
        }

        private void Update()
        {
            if (!_isRotating)
            {
                return;
            }

            // Eases toward the target rotation by rotateSpeed × deltaTime each frame instead of
            // snapping.
            _rotateRef.transform.rotation = Quaternion.Lerp(_rotateRef.transform.rotation, GetRotation(), rotateSpeed * Time.deltaTime);
        }

        private Quaternion GetRotation()
        {
            return CombatHelper.GetRotationToTarget(CombatHelper.GetPlayerPositionVector3(), transform.position);
        }

        /// <summary>
        /// Called once by the sequence and then by its own delayed calls.
        /// </summary>
        public void SpawnAttack()
        {
            // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
            // projectileCount − 1.
            GameObject startPosition = _startPositionList[Random.Range(0, projectileCount)];
            GameObject newBullet = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, startPosition.transform.position);
            newBullet.transform.rotation = startPosition.transform.rotation;

            VampireBullet vampireBullet = newBullet.GetComponent<VampireBullet>();
            // Damage is scaled by the BossDamage corruption percentage, and Setup's default
            // lifetime applies.
            vampireBullet.Setup(damage * (1 +  (ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100)));
            // Each lance steers toward where the player stood when it was fired.
            vampireBullet.SetupMissile(CombatHelper.GetPlayerPositionVector3());
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxVampireBossShoots, transform);
            
            OnFinishSpawnAttack();
        }

        private void OnFinishSpawnAttack()
        {
            _spawningLeanTweenId = LeanTween.delayedCall(delayBetweenProjectile, SpawnAttack).id;
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Stops only the coroutine and the flag. The spawn chain is cancelled at the end of the
        /// sequence or in OnDisable.
        /// </summary>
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

        private void OnDisable()
        {
            // Cancels a spawn chain that is still running, so no lances fire after the boss is
            // disabled.
            LeanTweenHelper.CheckAndCancelLeanTween(_spawningLeanTweenId);
            _rotateRef.transform.rotation = new Quaternion();
            
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
