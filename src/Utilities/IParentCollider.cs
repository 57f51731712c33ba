/*
 * Receives trigger events from a child collider. The empty default bodies let an implementer
 * handle only the events it needs.
 */
using UnityEngine;

namespace Utilities
{
    public interface IParentCollider
    {
        public void OnChildTriggerEnter2D(Collider2D other) { }
        public void OnChildTriggerExit2D(Collider2D other) { }
        public void OnChildTriggerStay2D(Collider2D other) { }
    }
}
