/*
 * Sets 2D draw order from the world y of checkPosition, so lower objects draw in front of higher
 * ones. Child sprite and particle renderers keep their authored orders as offsets on top of that
 * base. Awake records the authored orders. OnEnable schedules a first update after 0.3 s, after
 * which objects tagged as obstacle, border or collectable stop updating. LateUpdate otherwise
 * recomputes at most once per 0.25 s window. OnDisable cancels both timers and puts back the
 * authored orders.
 */
using System;
using PlayerSystem;
using UnityEngine;

namespace Utilities
{
    public class AutoSortingOrder : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        [SerializeField]
        private GameObject checkPosition;

        /// <summary>
        /// These renderer arrays are index-matched with _spriteOrderList and _particleOrderList,
        /// which hold each renderer's authored order.
        /// </summary>
        private SpriteRenderer[] _spriteRendererList;
        private ParticleSystemRenderer[] _particleSystemList;

        private int[] _spriteOrderList;
        private int[] _particleOrderList;
        private int[] _cubismOrderList;

        private HandleRender _handleRender;

        //Delay to change New sorting order (Prevent Flickering Sprite)
        private float _delayChangeSprite = 0.25f;
        private int _delayChangeSpriteLeanTweenId;
        private bool _isDelayChangeSprite;
        
        /// <summary>
        /// Once set, LateUpdate stops recomputing orders.
        /// </summary>
        private bool _isNotUpdating;

        private float _delayBeforeUpdatePosition = 0.3f;
        private int _delayUpdateLeanTweenId;

        private void Awake() {
            _handleRender = GetComponent<HandleRender>();

            if (spriteRenderer != null) {
                // GetComponentsInChildren also returns spriteRenderer itself, so its final order
                // is the base value plus its own authored order.
                _spriteRendererList = spriteRenderer.GetComponentsInChildren<SpriteRenderer>();
                _spriteOrderList = new int[_spriteRendererList.Length];
                for (var i = 0; i < _spriteRendererList.Length; i++) {
                    _spriteOrderList[i] = _spriteRendererList[i].sortingOrder;
                }

                _particleSystemList = spriteRenderer.GetComponentsInChildren<ParticleSystemRenderer>();
                _particleOrderList = new int[_particleSystemList.Length];
                for (var i = 0; i < _particleSystemList.Length; i++) {
                    _particleOrderList[i] = _particleSystemList[i].sortingOrder;
                }
            }
        }

        /// <summary>
        /// The delay also runs again on each re-enable, for example when a pooled object is taken
        /// out again.
        /// </summary>
        private void OnEnable() {
            //Do before start don't trigger double update
            _delayUpdateLeanTweenId = LeanTween.delayedCall(_delayBeforeUpdatePosition, CheckUpdating).id;
        }

        /// <summary>
        /// Objects with the listed tags get one order update and are then frozen.
        /// </summary>
        private void CheckUpdating() {
            UpdatePosition();
            
            // All GameObject that is stop updating
            if (gameObject.CompareTag(Globals.ObstacleTag) ||
                gameObject.CompareTag(Globals.BorderTag) ||
                gameObject.CompareTag(Globals.CollectableItemTag)) {
                SetIsNotUpdating(true);
            }
        }

        private void LateUpdate() {
            if (spriteRenderer == null) {
                return;
            }

            if (_isNotUpdating) {
                return;
            }

            // Skips the update when a HandleRender component is present and IsRender returns
            // false.
            if (_handleRender != null && !_handleRender.IsRender()) {
                return;
            }

            //Prevent Flickering Sprite
            if (_isDelayChangeSprite) {
                return;
            }

            // Throttles updates: the flag blocks further updates until a 0.25 s delayed call
            // clears it, so the order changes at most about four times a second.
            _isDelayChangeSprite = true;
            _delayChangeSpriteLeanTweenId = LeanTween
                .delayedCall(_delayChangeSprite, () => {
                    _isDelayChangeSprite = false;
                })
                .id;

            UpdatePosition();
        }

        public void SetIsNotUpdating(bool isNotUpdating) {
            _isNotUpdating = isNotUpdating;
        }

        private void UpdatePosition() {
            // The y position is scaled by ten to the power of the configured decimal count and
            // negated, and the cast truncates toward zero. Example: with a count of 2, y = 1.234
            // gives -123, and y = -0.5 gives 50.
            var spriteOrder = (int)(checkPosition.transform.position.y * MathF.Pow(10, Globals.DecimalCountCalculateSpriteLayer) * -1);
            if (spriteRenderer != null) {
                //Edit's Main Parent's Sprite Order
                spriteRenderer.sortingOrder = spriteOrder;
                for (var i = 0; i < _spriteRendererList.Length; i++) {
                    _spriteRendererList[i].sortingOrder = spriteOrder + _spriteOrderList[i];
                }

                for (var i = 0; i < _particleSystemList.Length; i++) {
                    _particleSystemList[i].sortingOrder = spriteOrder + _particleOrderList[i];
                }
            }
        }

        private void OnDisable() {
            // Cancelling both timers stops them from firing on an inactive object.
            LeanTweenHelper.CheckAndCancelLeanTween(_delayChangeSpriteLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayUpdateLeanTweenId);
            
            // Clearing the flag lets the first LateUpdate after re-enable update at once.
            _isDelayChangeSprite = false;
            // The particle array is filled together with the sprite array, so a non-null sprite
            // list means both arrays exist.
            if (spriteRenderer != null && _spriteRendererList != null) {
                for (var i = 0; i < _spriteRendererList.Length; i++) {
                    _spriteRendererList[i].sortingOrder = _spriteOrderList[i];
                }
                
                for (var i = 0; i < _particleSystemList.Length; i++) {
                    _particleSystemList[i].sortingOrder = _particleOrderList[i];
                }
            }
        }
    }
}
