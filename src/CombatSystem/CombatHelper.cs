/*
 * Static combat utilities that turn raw damage and healing into new hit point values and answer
 * position queries about the player and enemies. Player data comes from ConstantData and
 * PlayerDataManager, and every enemy query goes through FactoryController.instance, so those
 * objects must exist before these methods are called. Enemy positions use
 * IAttackController.GetCenterPosition when the enemy has that component, and the transform
 * position otherwise. The remaining methods build random or evenly spaced points around the player
 * and rotations toward a target.
 */
using EnemiesSystem.Boss;
using FactorySystem;
using PlayerSystem;
using UnityEngine;
using Utilities;
using Random = UnityEngine.Random;

namespace CombatSystem
{
    public static class CombatHelper
    {
        /// <summary>
        /// Only player targets are reduced, by the current defense read as a percentage; every
        /// other entity type gets the value back unchanged. Example: 50 damage against 20 defense
        /// gives 50 - 50 * 0.2 = 40.
        /// </summary>
        public static float CalculateDamage(float value, EntityType entityType)
        {
            //  If target is a player entity
            if (entityType == EntityType.Player)
            {
                //  reduce with its defense value
                value -= value * (PlayerDataManager.Instance.GetCurrentDefense() / 100f);
            }
            
            return value;
        }

        /// <summary>
        /// Runs the damage through CalculateDamage, so player defense applies here too, then floors
        /// the result at zero and rounds up.
        /// </summary>
        public static float CalculateHpAfterDamaged(float damageValue, float hpValue, EntityType entityType)
        {
            float totalDamage = CalculateDamage(damageValue, entityType);

            float resultHpValue = hpValue - totalDamage;

            // Mathf.Clamp tests the minimum first, so a negative remainder becomes 0 even though
            // the upper bound is the value itself. Example: 10 hp taking 3.5 gives 6.5, returned
            // as 7; taking 12.5 gives -2.5, returned as 0.
            return Mathf.Ceil(Mathf.Clamp(resultHpValue, 0, resultHpValue));
        }

        /// <summary>
        /// Caps the healed value at maxHp and never returns below zero. Example: 80 hp healed by 30
        /// with maxHp 100 returns 100.
        /// </summary>
        public static float CalculateHpAfterHealed(float healValue, float hpValue, float maxHp)
        {
            return Mathf.Clamp((hpValue + healValue), 0, maxHp);
        }

        /// <summary>
        /// Reads the player transform with no null check, so call it only while ConstantData.player
        /// is set.
        /// </summary>
        public static Vector3 GetPlayerPositionVector3()
        {
            return ConstantData.player.transform.position;
        }

        /// <summary>
        /// False when there is no player object or when the tracked player state is Dead; true
        /// otherwise.
        /// </summary>
        public static bool GetIsHavePlayer()
        {
            if (ConstantData.player == null)
                return false;
            if (ConstantData.CurrentPlayerState == CharacterState.Dead)
                return false;

            return true;
        }

        public static Vector2 GetPlayerPositionVector2()
        {
            // Falls back to the origin when no player exists, which the two position-builder
            // methods below then use as their centre.
            if (ConstantData.player == null) return Vector2.zero;
            return ConstantData.player.transform.position;
        }

        public static Quaternion GetPlayerRotation()
        {
            // Without a player the identity rotation is returned; otherwise the rotation comes
            // from the player's PlayerMoveBehavior component.
            if (ConstantData.player == null) return Quaternion.Euler(Vector3.zero);
            
            return ConstantData.player.GetComponent<PlayerMoveBehavior>().GetCurrentRotation();
        }

        public static bool GetIsHaveEnemy()
        {
            return FactoryController.instance.GetIsHaveEnemy();
        }

        /// <summary>
        /// Distance is measured from startPosition to the enemy nearest the player, not to the
        /// enemy nearest startPosition. An enemy exactly at ConstantData.visionRadius still counts
        /// as in range.
        /// </summary>
        public static bool GetIsHaveEnemyInAttackRange(Vector2 startPosition)
        {
            if (!GetIsHaveEnemy()) return false;

            Vector2 nearestEnemyVector2 = GetNearestEnemyVector2();
            
            //  Check if enemy is in attack range
            if (Vector2.Distance(startPosition, nearestEnemyVector2) > ConstantData.visionRadius) return false;
            
            return true;
        }

        /// <summary>
        /// Searches from the player position, so ConstantData.player must be set. Returns
        /// Vector2.zero when the factory finds no enemy; enemies exposing IAttackController report
        /// their centre point instead of the transform pivot.
        /// </summary>
        public static Vector2 GetNearestEnemyVector2()
        {
            GameObject enemy = FactoryController.instance.GetNearestEnemyEntity(ConstantData.player.transform.position);
            
            if (enemy == null) return Vector2.zero;

            IAttackController bossController = enemy.GetComponent<IAttackController>();
            
            if (bossController != null)
            {
                return bossController.GetCenterPosition();
            }

            return enemy.transform.position;
        }

        /// <summary>
        /// Measures from startObject to the enemy the factory picks for chaining, using that
        /// enemy's transform rather than a centre point. Both a missing enemy and one beyond
        /// ConstantData.visionRadius give false.
        /// </summary>
        public static bool GetIsHaveEnemyInChainRange(GameObject startObject)
        {
            var nearEnemy = GetNearestEnemyInChainRange(startObject);
            
            if (nearEnemy == null) return false;

            Vector3 nearEnemyPosition = nearEnemy.transform.position;
            
            //  Check if enemy is in attack range
            if (Vector2.Distance(startObject.transform.position, nearEnemyPosition) > ConstantData.visionRadius) return false;
            
            return true;
        }

        public static Vector2 GetNearestEnemyInChainRangeVector2(GameObject startObject)
        {
            GameObject enemy = FactoryController.instance.GetNearestEnemyInChainRange(startObject);
            
            if (enemy == null) return Vector2.zero;
             
            return enemy.transform.position;
        }

        private static GameObject GetNearestEnemyInChainRange(GameObject startObject)
        {
             return FactoryController.instance.GetNearestEnemyInChainRange(startObject);
        }

        public static System.Collections.Generic.List<Vector2> GetMultipleNearestEnemyVector2(int numberOfEnemy)
        {
            // Passes the player object and numberOfEnemy to the factory and keeps the order it
            // returns; each enemy with an IAttackController contributes its centre point instead
            // of its transform position.
            var enemies = FactoryController.instance.GetMultipleNearestEnemyEntity(ConstantData.player.gameObject,
                numberOfEnemy);
            System.Collections.Generic.List<Vector2> nearestList = new System.Collections.Generic.List<Vector2>();

            foreach (var enemyObject in enemies)
            {
                Vector3 enemyPosition = enemyObject.transform.position;
                
                IAttackController bossController = enemyObject.GetComponent<IAttackController>();

                if (bossController != null)
                {
                    enemyPosition = bossController.GetCenterPosition();
                }
                
                nearestList.Add(enemyPosition);
            }

            return nearestList;
        }

        public static System.Collections.Generic.List<GameObject> GetCurrentEnemiesList()
        {
            return FactoryController.instance.GetCurrentEnemyList();
        }

        /// <summary>
        ///  Return positions around player with radius
        /// </summary>
        /// <param name="numberOfPosition"></param>
        /// <param name="minSpawnRadius">min distance around target</param>
        /// <param name="maxSpawnRadius">max distance around target</param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Vector2> GetRandomPositionAroundPlayer(int numberOfPosition, float minSpawnRadius, float maxSpawnRadius)
        {
            // Each point gets its own random angle and distance, so points can cluster or overlap.
            // Sin drives x and cos drives y, so angle 0 is straight above the player and angles
            // grow clockwise; example: angle 90 and distance 3 put the point 3 units to the right.
            System.Collections.Generic.List<Vector2> positionList = new System.Collections.Generic.List<Vector2>();
            Vector2 playerPosition = GetPlayerPositionVector2();
 
            for(int i = 0;i < numberOfPosition; i++)
            {
                //create a random angle in degrees 0 <= x <= 360
                float spawnAngle = Random.value * 360f;

                var distance = Random.Range(minSpawnRadius, maxSpawnRadius);
                Vector2 startPosition = new Vector2(
                    playerPosition.x + distance * Mathf.Sin(spawnAngle * Mathf.Deg2Rad),
                    playerPosition.y + distance * Mathf.Cos(spawnAngle * Mathf.Deg2Rad)
                );
                
                positionList.Add(startPosition);
            }

            return positionList;
        }
        
        public static System.Collections.Generic.List<Vector2> GetPositionInTheRingAroundPlayer(int numberOfPosition, float radius)
        {
            System.Collections.Generic.List<Vector2> positionList = new System.Collections.Generic.List<Vector2>();
            Vector2 playerPosition = GetPlayerPositionVector2();
 
            // Splits the circle evenly, starting straight above the player and going clockwise.
            // Example: 4 positions at radius 2 give offsets (0,2), (2,0), (0,-2), (-2,0). With 0
            // positions the step is infinite but the loop never runs, so the list is empty.
            float angle = 360f / numberOfPosition;

            for(int i = 0;i < numberOfPosition; i++)
            {
                Vector2 startPosition = new Vector2(
                    playerPosition.x + radius * Mathf.Sin( angle * i * Mathf.Deg2Rad),
                    playerPosition.y + radius * Mathf.Cos( angle * i * Mathf.Deg2Rad)
                );
                
                positionList.Add(startPosition);
            }

            return positionList;
        }

        public static float GetDistance(Vector2 firstPosition, Vector2 secondPosition)
        {
            return Vector2.Distance(firstPosition, secondPosition);
        }
        
        public static Vector2 RandomDropPositionAroundTarget(Vector2 targetPosition, float dropDistanceOffset)
        {
            // x and y are drawn separately, so the point falls anywhere in a square of side 2 *
            // dropDistanceOffset centred on the target, not in a circle.
            float x = Random.Range(targetPosition.x - dropDistanceOffset, targetPosition.x + dropDistanceOffset);
            float y = Random.Range(targetPosition.y - dropDistanceOffset, targetPosition.y + dropDistanceOffset);
            
            return new Vector2(x, y);
        }

        public static Quaternion GetRotationToTarget(Vector3 startPosition, Vector3 targetPosition)
        {
            Vector3 direction = targetPosition - startPosition;
            // Atan2 gives the direction's angle from the +x axis in degrees.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            // Subtracting 90 turns the object's local up axis, not its right axis, toward the
            // target. Example: a target straight to the right gives angle 0 and a z rotation of
            // -90.
            return Quaternion.Euler(0, 0, angle - 90);
        }
    }
}
