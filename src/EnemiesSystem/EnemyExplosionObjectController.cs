/*
 * Short-lived blast area spawned by an exploding enemy. Setup scales it, fixes its damage
 * including the monster-damage corruption bonus and schedules its own release after 1.1 s, while
 * the trigger hurts the player at most once per Setup.
 */
using CombatSystem;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace EnemiesSystem
{
    public class EnemyExplosionObjectController : PoolableMonoBehaviour
    {
        private float _explodeDamage;
        private int _delayReleaseTweenId;
        private bool _isDealDamage;

        public void Setup(Vector2 explosionSize, float damage)
        {
            _isDealDamage = false;
            gameObject.transform.localScale = explosionSize;
            // The corruption value is a percentage bonus: 10 damage with a corruption value of 50
            // gives 10 × 1.5 = 15.
            _explodeDamage = damage * (1f + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.MonsterDamage).GetCurrentCorruptionValue() / 100f);
            _delayReleaseTweenId = LeanTween.delayedCall(1.1f, () =>
            {
                FactorySystem.FactoryController.instance.RemoveBulletFromList(this);
                Release();

            }).id;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(Globals.PlayerTag) || _isDealDamage)
            {
                return;
            }

            other.GetComponent<IActor>().ReceiveDamage(_explodeDamage);
            _isDealDamage = true;
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_delayReleaseTweenId);
        }
    }
}
