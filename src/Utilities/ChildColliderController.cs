/*
 * Forwards 2D trigger enter, exit and stay events from this object to the IParentCollider given in
 * Setup, so a parent can react to a child's trigger. Setup has to run before any trigger event
 * reaches this object.
 */
using UnityEngine;

namespace Utilities
{
    public class ChildColliderController : MonoBehaviour
    {
        private IParentCollider _parentCollider;
        
        public void Setup(IParentCollider parentCollider) {
            _parentCollider = parentCollider;
        }

        private void OnTriggerEnter2D(Collider2D other) {
            _parentCollider.OnChildTriggerEnter2D(other);
        }

        private void OnTriggerExit2D(Collider2D other) {
            _parentCollider.OnChildTriggerExit2D(other);
        }

        private void OnTriggerStay2D(Collider2D other) {
            _parentCollider.OnChildTriggerStay2D(other);
        }
    }
}
