/*
 * Fires a ring of delayed projectiles as one volley. On first enable it builds a fixed ring of
 * empty marker objects around a reference point under shootPosition. Each Execute pulls one pooled
 * bullet per marker and lets it travel from the centre to its marker while the boss charges. After
 * most of the charge time, it aims every still-active bullet at the player and unlocks them
 * together. It then reports back through the attack controller so the next pattern entry runs;
 * StopExecute or disabling releases any bullets not yet fired.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using BulletSystem;
using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Lich
{
    public class LichDelayShotBehavior : MonoBehaviour, IAttackBehavior
    {
        [SerializeField] private float damage;
        [SerializeField] private float bulletSpeed = 7.5f;
        [SerializeField] private float bulletLifeCycleDuration = 3f;
        [SerializeField] private GameObject shootPosition;
        [SerializeField] private GameObject skillPrefab;
        [SerializeField] private int bulletCount;
        [SerializeField] private float delayBeforeShoot;
        [SerializeField] private float startDistance = 4f;
        private IAttackController _attackController;
        private LichAnimationController _animationController;
        
        private Coroutine _attackingSequence;
        /// <summary>
        /// Built once in OnEnable and reused on every cast; its order matches the order bullets are
        /// added to _currentBulletList, so both lists share an index.
        /// </summary>
        private List<GameObject> _shootingPositionList = new List<GameObject>();
        /// <summary>
        /// Holds only bullets spawned but not yet unlocked.
        /// </summary>
        private List<LichDelayShotBulletController> _currentBulletList = new List<LichDelayShotBulletController>();
        private GameObject _centerGameObject;

        private bool _isSetup;
        private bool _isAttacking;

        private void OnEnable()
        {
            // The guard keeps the ring from being rebuilt each time the pooled boss is re-enabled.
            if (!_isSetup)
            {
                _centerGameObject = new GameObject();
                _centerGameObject.gameObject.name = "DelayShotRef";
                _centerGameObject.transform.SetParent(shootPosition.transform);
                _centerGameObject.transform.localPosition = Vector3.zero;
                // Integer division: 8 bullets give steps of 45 degrees, and 7 give 51.
                var totalAngle = 360 / bulletCount;
                for (int i = 0; i < bulletCount; i++)
                {
                    GameObject bulletPositionsEmpty = new GameObject();
                    bulletPositionsEmpty.transform.SetParent(_centerGameObject.transform);
                    bulletPositionsEmpty.transform.localPosition = Vector3.zero;
                    bulletPositionsEmpty.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, totalAngle * i));
                    // Translate works in the marker's own space, so each marker's z rotation turns
                    // the offset; with 4 bullets and startDistance 4, the markers sit 4 units out
                    // at 0, 90, 180 and 270 degrees.
                    bulletPositionsEmpty.transform.Translate(transform.up * startDistance);
                    _shootingPositionList.Add(bulletPositionsEmpty);
                }
                _isSetup = true;
            }
        }

        public void Setup(IAttackController attackController, LichAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }
        
        private IEnumerator StartAttackingSequence()
        {
            // Without the ring built in OnEnable there are no markers to spawn at, so the
            // coroutine ends here.
            if (!_isSetup)
            {
                yield break;
            }
            _animationController.SetEnableFlip(false);
            _animationController.PlayAnimation(LichAnimationEnum.DelayShotCharge, delayBeforeShoot);
            foreach (var shootingPositionData in _shootingPositionList)
            {
                // A StopExecute during spawning clears the flag and ends the spawn loop early.
                if (!_isAttacking)
                {
                    break;
                }
                var bulletGameObject = MasterObjectPooler.Instance.GetObject(skillPrefab.name);
                bulletGameObject.transform.SetParent(ConstantData.entityHolder);
                var bullet = bulletGameObject.GetComponent<LichDelayShotBulletController>();
                // Each bullet travels from the ring centre to its marker over 60 percent of the
                // charge time, with damage scaled by the BossDamage corruption percentage like the
                // melee hit.
                bullet.SetupToAssignedPosition(bulletSpeed, bulletLifeCycleDuration, damage * (1f + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f) , _centerGameObject.transform.position, shootingPositionData.transform.position, delayBeforeShoot * 0.6f);
                _currentBulletList.Add(bullet);
            }
            // The 0.63 and 0.37 waits add up to delayBeforeShoot, so the whole cast lasts about
            // one charge time.
            yield return new WaitForSeconds(delayBeforeShoot * 0.63f);
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxVampireBossShoots, transform);
            var playerPosition = CombatHelper.GetPlayerPositionVector2();
            // All bullets share one rotation toward the player, taken from the ring centre, so
            // they fly as a parallel wall rather than converging.
            var rotation = CombatHelper.GetRotationToTarget(_centerGameObject.transform.position, playerPosition);
            for (var i = 0; i < _currentBulletList.Count; i++)
            {
                // Bullets the pool has already deactivated are skipped rather than moved.
                if (!_currentBulletList[i].gameObject.activeSelf)
                {
                    continue;
                }
                // Snapping each bullet to its marker puts it exactly on the ring before it moves,
                // whatever progress its assigned-position travel made.
                _currentBulletList[i].transform.position = _shootingPositionList[i].transform.position;
                _currentBulletList[i].transform.rotation = rotation;
                _currentBulletList[i].UnlockMovement();
            }
            // Clearing here hands the fired bullets off, so the StopExecute inside OnFinishAttack
            // leaves them flying.
            _currentBulletList.Clear();
            yield return new WaitForSeconds(delayBeforeShoot * 0.37f);
            _animationController.SetEnableFlip(true);
            OnFinishAttack();
            _attackingSequence = null;
        }
        
        /// <summary>
        /// StopExecute runs first, so _isAttacking is false before SetNextAttack prepares the next
        /// pattern entry.
        /// </summary>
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

            foreach (var bullet in _currentBulletList)
            {
                //instantly remove bullet to avoid release after script is destroyed
                FactoryController.instance.RemoveBulletFromList(bullet);
                bullet.Release();
            }
            _currentBulletList.Clear();
            _isAttacking = false;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        /// <summary>
        /// If the pooled boss is disabled mid-cast, the charging bullets are released rather than
        /// left in the scene.
        /// </summary>
        void OnDisable()
        {
            StopExecute();
        }
    }
}
