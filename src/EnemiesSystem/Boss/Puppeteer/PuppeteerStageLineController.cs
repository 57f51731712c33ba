/*
 * Pooled damage area for the stage line attack that reports to its owner on every physics step in
 * which a player-tagged collider stays inside it. Setup supplies that owner and adds the object to
 * the factory's bullet list.
 */
using CombatSystem;
using QFSW.MOP2;
using UnityEngine;
using UnityEngine.Rendering;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer {
    public class PuppeteerStageLineController : PoolableMonoBehaviour {
        private const EntityType TargetEntity = EntityType.Player;
        #region Runtime
        private PuppeteerStageLinerAttack _bulletOwner;
        #endregion

        public void Setup(PuppeteerStageLinerAttack bulletOwner) {
            _bulletOwner = bulletOwner;
            FactorySystem.FactoryController.instance.AddBulletToList(this);
        }

        #region Unity
        private void OnTriggerStay2D(Collider2D other) {
            // The entity type's name is used as the tag to match, and each report passes a damage
            // index of -1.
            if (other.gameObject.CompareTag(TargetEntity.ToString())) {
                _bulletOwner.OnHitTarget(other.gameObject, gameObject, -1);
            }
        }
        #endregion
    }
}
