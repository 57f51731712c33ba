/*
 * Hands the player's status controller to any collectable item touching the player's trigger,
 * unless the player is dead or the collider lacks the collectable-item tag.
 */
using CollectSystem;
using UnityEngine;

namespace PlayerSystem
{
    public class PlayerPickItemController : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] private PlayerStatusController statusController;

        #endregion

        #region Public Functions

        private void OnTriggerEnter2D(Collider2D other)
        {
                if (statusController.IsDead() || !other.CompareTag(Utilities.Globals.CollectableItemTag)) return;
            
                // Tagged colliders without an ICollectable component are ignored.
                if (other.GetComponent<ICollectable>() is not null)
                    other.GetComponent<ICollectable>().CollectItem(statusController);
        }

        #endregion
    }
}
