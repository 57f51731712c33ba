/*
 * Decides what happens when a skill's bullet or area effect touches something: damage, ailments,
 * and what becomes of the bullet. A skill controller calls Setup with itself as owner and
 * SetupAttribute with its current SkillAttribute, and every hit path depends on that attribute.
 * HandleOnHitTarget is the entry point. When spawnObjectDamageFrequency is positive, touched
 * actors are only collected into a list that Update damages once per interval until OnTargetLeave
 * removes them. Otherwise damage is applied at once, and the bullet then pierces, chains to a new
 * enemy, or goes back to its pool. Damage comes from GetCurrentDamage, which combines skill values
 * with player bonuses and a random critical roll.
 */
using System.Collections.Generic;
using BulletSystem;
using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace SkillSystem
{
    public class EffectOnCollideController : MonoBehaviour
    {
        /// <summary>
        /// Actors currently inside a timed damage area. Update hits each of them once per tick;
        /// entries are added without duplicates and removed when the target leaves.
        /// </summary>
        private List<IActor> _currentEnemyHitList = new();
        /// <summary>
        /// When set, damage bonuses use the player's weapon bonus; when clear, they use the magic
        /// bonus.
        /// </summary>
        [SerializeField]
        private bool isWeaponDamage;

        /// <summary>
        /// Null until SetupAttribute runs. HandleOnHitTarget and Update do nothing while it is
        /// null.
        /// </summary>
        private SkillAttribute _skillAttribute;
        
        /// <summary>
        /// Handed back to the bullet when a chain redirects it.
        /// </summary>
        private IBulletOwner _bulletOwner;

        /// <summary>
        /// Seconds until the next area tick. It counts down in Update, and a tick fires only once
        /// it is below zero.
        /// </summary>
        private float _currentCooldown;

        public void Setup(IBulletOwner bulletOwner)
        {
            _bulletOwner = bulletOwner;
        }

        public void SetupAttribute(SkillAttribute skillAttribute)
        {
            _skillAttribute = skillAttribute;
        }

        /// <summary>
        /// Applies each ailment whose values are positive. Knockback always applies when set. Stun
        /// is rolled: Random.Range(0, 100) gives an integer from 0 to 99, so stunPercent 25 stuns
        /// on rolls 0 to 24, a 25 in 100 chance. Slow needs both power and duration above zero.
        /// </summary>
        public void HandleAilment(IDebuffs currentDebuffActor)
        {
            var mainAttribute = _skillAttribute.AdditionAttribute;
            
            var knockBackDistance = mainAttribute.knockBackDistance;
            var stunDuration = mainAttribute.stunDuration;
            var slowPower = mainAttribute.slowPower;
            var slowDuration = mainAttribute.slowDuration;

            if (knockBackDistance > 0)
            {
                currentDebuffActor.SetBounce(knockBackDistance);
            }

            if (stunDuration > 0)
            {
                var randomPercent = Random.Range(0, 100);
                if (mainAttribute.stunPercent > randomPercent)
                {
                    currentDebuffActor.SetStun(stunDuration);
                }
            }

            if (slowPower > 0 && slowDuration > 0)
            {
                currentDebuffActor.SetSlow(slowPower, slowDuration);
            }
        }

        /// <summary>
        /// Returns false when there is no attribute yet, the target has no IActor (a wall or
        /// another bullet), or the actor cannot take damage; otherwise true. damageIndex 0 uses
        /// main damage and the normal pierce and chain handling. Any other index uses secondary
        /// damage and, unless isRequiredRelease is false, sends the bullet back to its pool at
        /// once.
        /// </summary>
        public bool HandleOnHitTarget(GameObject targetGameObject, GameObject bulletGameObject, int damageIndex = 0, bool isRequiredRelease = true)
        {
            if (_skillAttribute == null) return false;
            var currentDamageActor = targetGameObject.GetComponent<IActor>();
            // Area skills skip immediate damage; the target is queued for timed ticks instead, and
            // the call returns true.
            if (_skillAttribute.AdditionAttribute.spawnObjectDamageFrequency > 0)
            {
                OnDamageOvertimeHitTarget(targetGameObject, bulletGameObject);
            }
            else
            {
                if (currentDamageActor == null)
                {
                    var currentBulletController = targetGameObject.GetComponent<EnemyBulletController>();
                    // Only main-damage hits can destroy enemy bullets, and only bullets marked
                    // destroyable.
                    if (currentBulletController != null && currentBulletController.IsDestroyable && damageIndex == 0)
                    {
                        HandleOnHitBullet(targetGameObject);
                    }
                    //If Hit Wall
                    return false;
                }
                if (currentDamageActor.CanTakeDamage() == false)
                {
                    return false;
                }

                if (damageIndex == 0)
                {
                    HandleOnHitActor(targetGameObject, bulletGameObject);
                }
                else
                {
                    HandleHitActor(targetGameObject, bulletGameObject, damageIndex);
                    if(!isRequiredRelease) return true;
                    
                    // Taken off the factory's bullet list before Release, the same order
                    // HandleRelease uses.
                    var poolableMonoBehaviour = bulletGameObject.GetComponent<PoolableMonoBehaviour>();
                    FactoryController.instance.RemoveBulletFromList(poolableMonoBehaviour);
                    poolableMonoBehaviour.Release();
                }
            }

            return true;
        }

        /// <summary>
        /// Main-damage hit: apply damage and ailments first, then decide whether the bullet
        /// survives.
        /// </summary>
        private void HandleOnHitActor(GameObject targetGameObject, GameObject bulletGameObject)
        {
            HandleHitActor(targetGameObject, bulletGameObject);
            HandleRelease(bulletGameObject);
        }

        private void HandleOnHitBullet(GameObject targetGameObject)
        {
            HandleHitBullet(targetGameObject);
        }
        
        /// <summary>
        /// bulletGameObject may be null, and then no pierce falloff applies.
        /// </summary>
        private void HandleHitActor(
            GameObject otherGameObject, 
            GameObject bulletGameObject, 
            int damageIndex = 0)
        {
            var otherActor = otherGameObject.GetComponent<IActor>();
            var totalDamage = GetCurrentDamage(damageIndex);
            if (bulletGameObject != null)
            {
                //Decrease damage if does not pierce
                var playerBulletController = bulletGameObject.GetComponent<PlayerBulletController>();
                // Bullets with pierceCount 0 lose 15% for each hit after the first. A hit count of
                // 3 runs the loop twice, so damage becomes 0.85 × 0.85 = 0.7225 of the full value.
                if (playerBulletController != null && _skillAttribute.AdditionAttribute.pierceCount == 0)
                {
                    for (var i = 0; i < playerBulletController.GetCurrentHitCount() - 1; i++)
                    {
                        totalDamage *= 0.85f;
                    }
                }
            }
            otherActor.ReceiveDamage(totalDamage);
            
            // Ailments go only to targets that also carry IDebuffs.
            var currentDebuffActor = otherGameObject.gameObject.GetComponent<IDebuffs>();
            if (currentDebuffActor != null)
            {
                HandleAilment(currentDebuffActor);
            }
        }

        /// <summary>
        /// Nothing happens for a null bullet or one without PlayerBulletController. A bullet that
        /// can still pierce keeps flying. Otherwise it chains if allowed, and it is removed and
        /// released only when it can do neither.
        /// </summary>
        private void HandleRelease(GameObject bulletGameObject)
        {
            if (bulletGameObject == null)
            {
                return;
            }
            
            var playerBulletController = bulletGameObject.GetComponent<PlayerBulletController>();
            if (playerBulletController == null)
            {
                return;
            }
            
            var hitCount = playerBulletController.GetCurrentHitCount();
            var poolableMonoBehaviour = bulletGameObject.GetComponent<PoolableMonoBehaviour>();
            if (!GetIsCanPierce(hitCount))
            {
                if (GetIsCanChain(hitCount))
                {
                    OnChain(playerBulletController);
                }
                else
                {
                    FactoryController.instance.RemoveBulletFromList(poolableMonoBehaviour);
                    poolableMonoBehaviour.Release();
                }
            }
        }

        /// <summary>
        /// Chain skills never pierce, and pierceCount -1 means unlimited. Otherwise the bullet
        /// keeps going while the hit count is at most pierceCount: with pierceCount 2, hit counts 1
        /// and 2 pierce and 3 does not.
        /// </summary>
        public bool GetIsCanPierce(int hitCount)
        {
            var mainAttribute = _skillAttribute.AdditionAttribute;
            if (mainAttribute._isChain)
            {
                return false;
            }
            if (mainAttribute.pierceCount == -1)
            {
                return true;
            }
            if (hitCount > mainAttribute.pierceCount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The chain limit is MainAttribute.Amount, not a separate count. With Amount 3, hit counts
        /// up to 3 chain and 4 does not, so HandleRelease releases the bullet.
        /// </summary>
        public bool GetIsCanChain(int hitCount)
        {
            if(_skillAttribute.AdditionAttribute._isChain == false) return false;
            if (hitCount > _skillAttribute.MainAttribute.Amount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With frequency 0 the actor takes one immediate hit. Otherwise it joins the tick list
        /// once, however often it is touched.
        /// </summary>
        public void OnDamageOvertimeHitTarget(GameObject targetGameObject, GameObject currentBullet)
        {
            var currentActor = targetGameObject.GetComponent<IActor>();
            if (currentActor == null)
            {
                return;
            }

            if (currentActor.CanTakeDamage() == false)
            {
                return;
            }

            if (_skillAttribute.AdditionAttribute.spawnObjectDamageFrequency == 0)
            {
                currentActor.ReceiveDamage(GetCurrentDamage());
            }
            else
            {
                if(!_currentEnemyHitList.Contains(currentActor)) _currentEnemyHitList.Add(currentActor);
            }

        }

        /// <summary>
        /// Runs only for area skills that have an attribute. The countdown starts at 0 and ticks
        /// fire only below zero, so the first tick comes one frame after it first drops under zero.
        /// Each tick then resets the countdown to spawnObjectDamageFrequency.
        /// </summary>
        private void Update()
        {
            if(_skillAttribute == null) return;
            if(_skillAttribute.AdditionAttribute.spawnObjectDamageFrequency == 0) return;
            
            // With no player, the attribute and list are cleared, so Update stops here until
            // SetupAttribute runs again.
            if (ConstantData.player == null)
            {
                _skillAttribute = null;
                _currentCooldown = 0;
                _currentEnemyHitList = new List<IActor>();
                return;
            }
            
            if (_currentCooldown < 0)
            {
                // Loops over a copy so the loop survives if the list changes while damage is being
                // applied.
                var cloneHitList = new List<IActor>(_currentEnemyHitList);
                foreach (var currentActor in cloneHitList)
                {
                    // Actors that cannot take damage right now stay in the list and are tried
                    // again on the next tick.
                    if (currentActor.CanTakeDamage())
                    {
                        currentActor.ReceiveDamage(GetCurrentDamage());
                    }
                }
                _currentCooldown = _skillAttribute.AdditionAttribute.spawnObjectDamageFrequency;
            }
            else
            {
                _currentCooldown -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Matches the area branch; instant-hit skills keep no list to leave.
        /// </summary>
        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
            if(_skillAttribute == null) return;
            if(_skillAttribute.AdditionAttribute.spawnObjectDamageFrequency == 0) return;
            
            var currentActor = targetGameObject.GetComponent<IActor>();
            if (currentActor == null)
            {
                return;
            }

            if (_currentEnemyHitList.Contains(currentActor))
            {
                _currentEnemyHitList.Remove(currentActor);
            }
        }
        
        /// <summary>
        /// Only skills with isDestroyOtherBullet remove the enemy bullet; otherwise the hit does
        /// nothing to it.
        /// </summary>
        private void HandleHitBullet(GameObject otherGameObject)
        {
            var additionAttribute = _skillAttribute.AdditionAttribute;
            if (additionAttribute.isDestroyOtherBullet)
            {
                var otherPoolableMonoBehaviour = otherGameObject.gameObject.GetComponent<PoolableMonoBehaviour>();
                FactoryController.instance.RemoveBulletFromList(otherPoolableMonoBehaviour);
                otherPoolableMonoBehaviour.Release();
            }
        }

        /// <summary>
        /// Searches from the last enemy hit, or from the bullet itself when there is none or it is
        /// inactive. If no enemy is in chain range, the bullet is neither turned nor released and
        /// keeps its course.
        /// </summary>
        private void OnChain(PlayerBulletController currentBulletController)
        {
            var currentBullet = currentBulletController.gameObject;
            var lastEnemyHit = currentBulletController.GetLastEnemyHit();
            var currentCheckedEnemy = lastEnemyHit;
            if (lastEnemyHit != null)
            {
                if (lastEnemyHit.activeSelf == false)
                {
                    currentCheckedEnemy = currentBullet;
                }
            }
            else
            {
                currentCheckedEnemy = currentBullet;
            }
            if (CombatHelper.GetIsHaveEnemyInChainRange(currentCheckedEnemy) == false)
            {
                return;
            }
            
            // Resets the bullet's motion with the skill speed before aiming it at the next enemy.
            currentBulletController.SetupPlayerBullet(_bulletOwner, _skillAttribute.MainAttribute.Speed, 5f);

            var currentBulletShieldController = currentBulletController.GetComponent<PlayerShieldController>();
            if (currentBulletShieldController != null)
            {
                // Curved shield flight is switched off so the bullet flies straight at the new
                // target.
                currentBulletShieldController.DisableCurve();
            }
            var nextTargetVector2 = CombatHelper.GetNearestEnemyInChainRangeVector2(currentCheckedEnemy);
            currentBullet.transform.rotation = CombatHelper.GetRotationToTarget(currentBullet.transform.position, nextTargetVector2);
        }

        /// <summary>
        /// Bonus part of main damage: Damage times the player's weapon or magic bonus. Damage 10
        /// with a bonus of 0.2 adds 2.
        /// </summary>
        private float GetBonusMainDamage()
        {
            float damage = 0;
            if (isWeaponDamage)
            {
                damage += _skillAttribute.MainAttribute.Damage * PlayerSystem.PlayerDataManager.Instance.GetCurrentBonusWeaponDamage();
            }
            else
            {
                damage += _skillAttribute.MainAttribute.Damage * PlayerSystem.PlayerDataManager.Instance.GetCurrentBonusMagicDamage();
            }
            return damage;
        }

        private float GetBonusSecondaryDamage()
        {
            float damage = 0;
            if (isWeaponDamage)
            {
                damage += _skillAttribute.MainAttribute.SecondaryDamage * PlayerSystem.PlayerDataManager.Instance.GetCurrentBonusWeaponDamage();
            }
            else
            {
                damage += _skillAttribute.MainAttribute.SecondaryDamage * PlayerSystem.PlayerDataManager.Instance.GetCurrentBonusMagicDamage();
            }
            return damage;
        }

        /// <summary>
        /// Base plus bonus, scaled by the player's damage multiplier, then possibly a critical.
        /// Damage 10 and bonus 0.2 give 12, and a multiplier of 1.5 gives 18. A critical rate of 30
        /// lands when Random.Range(0, 100) rolls 0 to 29, and critical damage 100 then doubles the
        /// result to 36. Skills flagged IsCannotCritical never roll.
        /// </summary>
        private float GetCurrentDamage(int damageIndex = 0)
        {
            float damage = 0;
            if (damageIndex == 0)
            {
                damage = _skillAttribute.MainAttribute.Damage + GetBonusMainDamage();
            }
            else
            {
                damage = _skillAttribute.MainAttribute.SecondaryDamage + GetBonusSecondaryDamage();
            }
            damage *= PlayerSystem.PlayerDataManager.Instance.GetCurrentPlayerDamage();
            if (!_skillAttribute.MainAttribute.IsCannotCritical)
            {
                var criticalRate = _skillAttribute.MainAttribute.CriticalRate + PlayerSystem.PlayerDataManager.Instance.GetCurrentCriticalRate();
                var criticalDamage = _skillAttribute.MainAttribute.CriticalDamage + PlayerSystem.PlayerDataManager.Instance.GetCurrentCriticalPower();
                if (criticalRate > 0)
                {
                    var randomValue = Random.Range(0, 100);
                    if (criticalRate > randomValue)
                    {
                        damage *= 1 + (criticalDamage / 100);
                    }
                }
            }
            return damage;
        }
    }
}
