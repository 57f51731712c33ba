using CombatSystem;
using FactorySystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace MagicSystem
{
    /// <summary>
    /// Pooled seed that stays where it was dropped for its lifetime, passing every enemy that
    /// enters or leaves it to its owner, then returns to the pool.
    /// </summary>
    public class LifeSeedBullet : PoolableMonoBehaviour
    {
        [SerializeField]
        private float duration;

        private IBulletOwner _bulletOwner;
        private int _durationLeanTweenId;

        public void Setup(IBulletOwner bulletOwner)
        {
            _bulletOwner = bulletOwner;
            transform.SetParent(ConstantData.entityHolder);
            FactoryController.instance.AddBulletToList(this);

            _durationLeanTweenId = LeanTween.delayedCall(duration, HandleRelease).id;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Contacts before Setup or after release have no owner and are ignored.
            if (_bulletOwner == null) return;
            if (!other.gameObject.CompareTag(Globals.EnemyTag)) return;

            var hasIActor = other.gameObject.GetComponent<IActor>();
            if (hasIActor == null) return;
            if (!hasIActor.CanTakeDamage()) return;

            _bulletOwner.OnHitTarget(other.gameObject, gameObject);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (_bulletOwner == null) return;
            if (!other.gameObject.CompareTag(Globals.EnemyTag)) return;

            _bulletOwner.OnTargetLeave(other.gameObject, gameObject);
        }

        private void HandleRelease()
        {
            FactoryController.instance.RemoveBulletFromList(this);
            Release();
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_durationLeanTweenId);
            _bulletOwner = null;
        }
    }
}
