/*
 * Fires a stream of bat projectiles at a rectangular area around a reference object. Awake
 * measures the area's half-size from the reference sprite's bounds and scales. The coroutine
 * waits, plays the summon start and loop animations, then calls SpawnAttack. SpawnAttack fires one
 * bat and reschedules itself every delayBetweenProjectile through LeanTween. After attackDuration
 * the chain is cancelled, and the end and idle animations play before the attack finishes. Each
 * bat starts on a circle around a random point inside the area, faces that point, and gets a
 * lifetime equal to its travel time there.
 */
using System.Collections.Generic;
using CombatSystem;
using DataManagerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireSwarmingBatAttack : MonoBehaviour, IAttackBehavior
    {
        [Header("Charge Attack")]
        [SerializeField] private float damage;
        [SerializeField] private GameObject attackPrefab;
        [SerializeField] private float delayBetweenProjectile;
        [SerializeField] private float minDistance;
        [SerializeField] private float maxDistance;
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float attackDuration;
        [SerializeField] private float delayAfterMoveSetComplete;
        [SerializeField] private float minAngle;

        /// <summary>
        /// Object whose sprite defines the target area; it must carry a SpriteRenderer.
        /// </summary>
        [SerializeField] private GameObject refAreaPosition;

        private VampireAnimationController _animationController;
        private IAttackController _attackController;

        private Coroutine _attackingSequence;
        /// <summary>
        /// Angle slot indices consumed one per bat and refilled with 10 new ones when exhausted.
        /// </summary>
        private List<int> _angleList = new();
        private bool _isAttacking;
        /// <summary>
        /// Id of the next scheduled SpawnAttack only; each call replaces it.
        /// </summary>
        private int _spawningLeanTweenId;
        private int _angleIndex;

        private float _currentAreaWidth;
        private float _currentAreaHeight;

        private void Awake()
        {
            SpriteRenderer currentRect = refAreaPosition.GetComponent<SpriteRenderer>();
            // Extents are half-sizes, multiplied by the reference's scale and this object's scale.
            // Extents of 2 with a reference scale of 3 and own scale of 1 give 6, so random x
            // offsets fall within ±6.
            _currentAreaWidth = currentRect.sprite.bounds.extents.x * refAreaPosition.transform.localScale.x * transform.localScale.x;
            _currentAreaHeight = currentRect.sprite.bounds.extents.y * refAreaPosition.transform.localScale.y * transform.localScale.y;
        }

        public void Setup(IAttackController attackController, VampireAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;

            // With minAngle 30 there are 12 direction slots. Each bat's angle is its slot index ×
            // minAngle.
            float totalAngleCount = 360f / minAngle;
            _angleList = RandomHelper.GetRandomIntList(0, (int)totalAngleCount, 10);
        }

        public void Execute()
        {
            _isAttacking = true;
            _animationController.SetEnableFlip(false);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private System.Collections.IEnumerator StartAttackingSequence()
        {
            yield return new WaitForSeconds(delayBeforeAttack);
            _animationController.PlayAnimation(VampireAnimationEnum.SummonBatStart);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(VampireAnimationEnum.SummonBatStart));
            _animationController.PlayAnimation(VampireAnimationEnum.SummonBatLoop);
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxVampireBossSpawnsBats, transform);

            SpawnAttack();

            yield return new WaitForSeconds(attackDuration);
            LeanTweenHelper.CheckAndCancelLeanTween(_spawningLeanTweenId);
            // The attack is reported as finished from here on, while the end animation, idle and
            // recovery wait still run in the coroutine.
            _isAttacking = false;

            _animationController.PlayAnimation(VampireAnimationEnum.SummonBatEnd);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(VampireAnimationEnum.SummonBatEnd));

            _animationController.PlayAnimation(VampireAnimationEnum.Idle);

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

        public void SpawnAttack()
        {
            float totalAngleCount = 360f / minAngle;
            // The index reaches the list's count after 10 bats, or on the first call when the list
            // has fewer entries; a fresh list is then drawn.
            if (_angleIndex >= _angleList.Count)
            {
                _angleList = RandomHelper.GetRandomIntList(0, (int)totalAngleCount, 10);
                _angleIndex = 0;
            }

            float randomDistance = Random.Range(minDistance, maxDistance);
            float angle = _angleList[_angleIndex] * minAngle;
            _angleIndex++;
            float randomWidth = Random.Range(-_currentAreaWidth, _currentAreaWidth);
            float randomHeight = Random.Range(-_currentAreaHeight, _currentAreaHeight);
            // The aim point is a random spot inside the reference area.
            Vector2 currentPosition = (Vector2)refAreaPosition.transform.position + new Vector2(randomWidth, randomHeight);

            // Sine for x and cosine for y, so angle 0 puts the bat straight above the aim point
            // and angles turn clockwise.
            float x = currentPosition.x + randomDistance * Mathf.Sin(angle * Mathf.Deg2Rad);
            float y = currentPosition.y + randomDistance * Mathf.Cos(angle * Mathf.Deg2Rad);
            Vector2 spawnPosition = new Vector2(x, y);

            GameObject attack = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, spawnPosition);
            // The bat is rotated to face its aim point.
            attack.transform.rotation = CombatHelper.GetRotationToTarget(attack.transform.position, currentPosition);

            float distance = Vector2.Distance(currentPosition, spawnPosition);
            VampireBullet vampireBullet = attack.GetComponent<VampireBullet>();
            float bulletDamage = damage * (1f + ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f);
            // The second argument is the travel time to the aim point, distance divided by the
            // bat's speed: 8 units at speed 4 give 2.
            vampireBullet.Setup(bulletDamage, distance / vampireBullet.GetSpeed());
            OnFinishSpawnAttack();
        }

        private void OnFinishSpawnAttack()
        {
            // Each call schedules the next one only after it has run, so cancelling the latest
            // stored id stops the whole chain.
            _spawningLeanTweenId = LeanTween.delayedCall(delayBetweenProjectile, SpawnAttack).id;
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            if (_attackingSequence is not null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            LeanTweenHelper.CheckAndCancelLeanTween(_spawningLeanTweenId);

            //reset
            _animationController.SetEnableFlip(true);
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        private void OnDisable()
        {
            // The chain is cancelled even when Setup never ran; StopExecute needs the animation
            // controller, so it is guarded.
            LeanTweenHelper.CheckAndCancelLeanTween(_spawningLeanTweenId);

            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
