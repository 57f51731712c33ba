/*
 * Spawns a temporary turret for the Queen fight that tracks the player and fires a set number of
 * projectiles. Setup stores the firing parameters and starts a coroutine that waits out the start
 * clip, fires one shot per delay, plays the end clip and then calls Release. Every frame the head
 * turns toward the player, and each shot leaves along the head's facing plus a random spread.
 */
using AudioSystem;
using CombatSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen.Guardian
{
    public class GuardianController : PoolableMonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip guardianStart;
        [SerializeField] private AnimationClip guardianEnd;
        [SerializeField] private GameObject headGameObject;
        [SerializeField] private GameObject attackPrefab;

        /// <summary>
        /// Values from Setup. Until Setup runs, _rotateSpeed is zero, so Update leaves the head's
        /// rotation unchanged.
        /// </summary>
        private float _delayForEachProjectile;
        private float _angleRange;
        private float _rotateSpeed;

        private float _damage;

        private int _attackCount;

        private Coroutine _attackCycleCoroutine;
        
        public void Setup(float delayForEachProjectile, float angleRange, float rotateSpeed, float damage, int attackCount)
        {
            _delayForEachProjectile = delayForEachProjectile;
            _angleRange = angleRange;
            _rotateSpeed = rotateSpeed;
            _damage = damage;
            _attackCount = attackCount;

            _attackCycleCoroutine = StartCoroutine(AttackCycle());
        }

        private void Update()
        {
            //rotate to the target
            var toRotation = CombatHelper.GetRotationToTarget(transform.position, CombatHelper.GetPlayerPositionVector2());
            // Slerp covers a fraction of the remaining turn each frame, _rotateSpeed times
            // deltaTime, so the head eases toward the player instead of snapping.
            headGameObject.transform.rotation = 
                Quaternion.Slerp(headGameObject.transform.rotation, toRotation, _rotateSpeed * Time.deltaTime);
        }

        private System.Collections.IEnumerator AttackCycle()
        {
            // The first shot waits for the full length of the start clip, so the turret does not
            // fire while it is still appearing.
            yield return new WaitForSeconds(guardianStart.length);
            // With _attackCount 0 no shots are fired, and the turret goes straight to its end
            // clip.
            for (int nIndex = 0; nIndex < _attackCount; nIndex++)
            {
                SpawnAttack();
                yield return new WaitForSeconds(_delayForEachProjectile);
            }
            
            animator.Play(guardianEnd.name);
            yield return new WaitForSeconds(guardianEnd.length);

            // Cleared before Release so OnDisable does not try to stop a coroutine that has
            // already finished.
            _attackCycleCoroutine = null;

            Release();
        }

        private void SpawnAttack()
        {
            // The spread is centered on the head's facing: an _angleRange of 60 gives a random
            // offset from -30 to +30 degrees.
            var angle = Random.Range(-(_angleRange/2), _angleRange/2);
            var objectPooler = MasterObjectPoolerHelper.GetNewObject(attackPrefab.name, headGameObject.transform.position);
            objectPooler.transform.rotation = 
                Quaternion.Euler(headGameObject.transform.rotation.eulerAngles + new Vector3(0, 0, angle));
            // Damage is _damage multiplied by one plus the boss damage corruption value divided by
            // 100.
            objectPooler.GetComponent<TheQueenBullet>().Setup(_damage * (1 + DataManagerSystem.ItemDataManager.Instance
                .GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage)
                .GetCurrentCorruptionValue() / 100), 5f);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxVampireBossShoots,transform);
        }

        private void OnDisable()
        {
            if (_attackCycleCoroutine != null)
            {
                StopCoroutine(_attackCycleCoroutine);
            }
        }
    }
}
