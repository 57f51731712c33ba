/*
 * Tracks the interactable object the player's trigger is touching and passes interactions on to
 * it. Entering a collider tagged as interactable either fires auto-interact objects at once or
 * stores manual ones for Interact to trigger later. Leaving such a collider clears the stored
 * target. Once the factory reports every boss dead, neither path interacts.
 */
using ItemSystem;
using UnityEngine;
using Utilities;

namespace Assets.Scripts.PlayerSystem
{
    public class PlayerInteractionController : MonoBehaviour
    {
        private IInteractable _targetInteractController;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(Globals.InteractableObjectTag) || FactorySystem.FactoryController.instance.IsAllBossDead())
            {
                return;
            }
            
            IInteractable targetInteractController = other.GetComponent<IInteractable>();
            if (targetInteractController != null)
            {
                // Auto-interact objects are never stored, so Interact cannot trigger them later.
                // If they are not interactable on entry, nothing happens until the collider is
                // entered again.
                if (targetInteractController.GetIsAutoInteract())
                {
                    if (!targetInteractController.GetIsInteractable())
                    {
                        return;
                    }
                    
                    targetInteractController.OnInteract();
                }
                else
                {
                    _targetInteractController = targetInteractController;
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!other.CompareTag(Globals.InteractableObjectTag))
            {
                return;
            }
            
            // Any tagged collider leaving clears the target, even one that is not the stored
            // object.
            _targetInteractController = null;
        }

        /// <summary>
        /// Called from outside to trigger the stored manual target. It does nothing with no target,
        /// after every boss is dead, or while the target reports it cannot be interacted with.
        /// </summary>
        public void Interact()
        {
            if (_targetInteractController == null || FactorySystem.FactoryController.instance.IsAllBossDead())
            {
                return;
            }

            if (!_targetInteractController.GetIsInteractable())
            {
                return;
            }
            
            _targetInteractController.OnInteract();
        }
    }
}
