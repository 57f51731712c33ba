/*
 * Contract for pickups the player collects, pulls toward itself, and whose position can be
 * queried.
 */
using PlayerSystem;
using UnityEngine;

namespace CollectSystem
{
    public interface ICollectable
    {
        public void CollectItem(PlayerStatusController playerStatusController);
        
        public void StartFollowPlayer();
        
        private void StopFollowPlayer() {}

        public Vector3 GetPosition();

    }
}
