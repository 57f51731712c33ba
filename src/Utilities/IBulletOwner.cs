/*
 * Callbacks a bullet's owner receives when a bullet hits a target or a target leaves.
 */
using UnityEngine;

namespace Utilities
{
    public interface IBulletOwner
    {
        void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0);
        void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet);
    }
}
