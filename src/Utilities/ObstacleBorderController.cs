/*
 * Turns the parent object's sprites, non-trigger colliders and particle objects on or off
 * depending on whether this object overlaps a border-tagged trigger. They are on while no border
 * overlaps and off while one does. Trigger callbacks only set a flag, and Update applies a change
 * only when the flag differs from the current state. Only the first border object entered is
 * tracked, and others are ignored until that one exits.
 */
using UnityEngine;

namespace Utilities
{
    public class ObstacleBorderController : MonoBehaviour
    {
        [SerializeField]
        private GameObject parentGameObject;

        /// <summary>
        /// Naming note: a true _isHiding means the renderers and colliders are switched on.
        /// </summary>
        private bool _isHitTrigger;
        private GameObject _enterObject = null;
        private bool _isHiding;

        private SpriteRenderer[] _spriteRendererList;
        private Collider2D[] _collider2DList;
        private ParticleSystem[] _particleSystems;

        private void Awake() {
            if (parentGameObject == null) {
                // Falls back to the direct parent when no parent is assigned.
                parentGameObject = transform.parent.gameObject;
            }
            
            _spriteRendererList = parentGameObject.GetComponentsInChildren<SpriteRenderer>();
            _collider2DList = parentGameObject.GetComponentsInChildren<Collider2D>();
            _particleSystems = parentGameObject.GetComponentsInChildren<ParticleSystem>();
        }

        private void Update() {
            // Example: at start both flags are false, so shouldMakeHide is true, and the first
            // Update switches everything on.
            var shouldMakeHide = !_isHitTrigger;
            if (_isHiding != shouldMakeHide) {
                HandleHideObject(shouldMakeHide);
            }
        }

        private void HandleHideObject(bool hideObject) {
            _isHiding = hideObject;
            
            foreach (var spriteRenderer in _spriteRendererList) {
                spriteRenderer.enabled = _isHiding;
            }
            
            foreach (var collider in _collider2DList) {
                // Trigger colliders stay enabled, so trigger detection within the parent keeps
                // working while the rest is switched off.
                if (collider.isTrigger) {
                    continue;
                }
                collider.enabled = _isHiding;
            }

            foreach (var particleSystem in _particleSystems) {
                particleSystem.gameObject.SetActive(_isHiding);
            }
        }

        private void OnTriggerEnter2D(Collider2D other) {
            // Ignores further entries while a border object is being tracked.
            if (_enterObject != null) {
                return;
            }
            
            if (other.gameObject.CompareTag(Globals.BorderTag)) {
                _isHitTrigger = true;
                _enterObject = other.gameObject;
            }
        }
        
        private void OnTriggerExit2D(Collider2D other) {
            // Ignores exits from any object other than the tracked one.
            if (other.gameObject != _enterObject) {
                return;
            }
            
            if (other.gameObject.CompareTag(Globals.BorderTag)) {
                _isHitTrigger = false;
                _enterObject = null;
            }
        }
    }
}
