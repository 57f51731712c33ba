/*
 * Shows a combat indicator that grows over a set duration, in one of two modes chosen by
 * isUseSlicing. In the scale mode the changing child scales from its default toward the full-size
 * child's scale. In the slicing mode the stretch sprite's height grows toward the first slicing
 * sprite's height. Awake records the default sizes. SetupIndicatorSize can lengthen the slicing
 * sprites, and SetupIndicator runs a LeanTween from 0 to 1 that feeds ChangeSize every update and
 * may return the object to the pool when it finishes. OnDisable cancels the tween and restores the
 * recorded sizes, so a reused pooled instance starts from its defaults.
 */
using QFSW.MOP2;
using UnityEngine;
using Utilities;

namespace CombatSystem
{
    public class CombatIndicatorController : PoolableMonoBehaviour
    {
        [SerializeField]
        private GameObject fullSizeGameObject;
        [SerializeField]
        private GameObject changeSizeGameObject;
        /// <summary>
        /// Recorded scale-mode defaults; they are filled only when isUseSlicing is false.
        /// </summary>
        private Vector3 _defaultSize;
        private Vector3 _defaultFullSizeGameObjectSize;
        private Vector3 _defaultChangeSizeGameObjectSize;

        [SerializeField]
        private SpriteRenderer[] slicingSpriteRendererList;

        [SerializeField]
        private SpriteRenderer stretchSpriteRenderer;
        /// <summary>
        /// Recorded slicing-mode defaults; they are filled only when isUseSlicing is true, so the
        /// flag has to keep the value it had at Awake.
        /// </summary>
        private Vector2 _defaultVector2;
        private Vector2 _defaultStretchVector2;

        [SerializeField]
        private bool isUseSlicing = false;

        /// <summary>
        /// Kept so OnDisable can cancel a growth tween that is still running.
        /// </summary>
        private int _changeSizeLeanTweenId;
        private float _duration;
        /// <summary>
        /// Per-axis amount the changing child grows by, from its default scale to the full-size
        /// child's scale.
        /// </summary>
        private Vector3 _difSize;
        private bool _isAutoRelease;

        private void Awake() {
            if (!isUseSlicing) {
                _defaultSize = transform.localScale;
                _defaultFullSizeGameObjectSize = fullSizeGameObject.transform.localScale;
                _defaultChangeSizeGameObjectSize = changeSizeGameObject.transform.localScale;
                // Example: full-size scale (1,1,1) and change scale (0,1,1) give a difference of
                // (1,0,0), so a tween value of 0.5 sets the scale to (0.5,1,1).
                _difSize = _defaultFullSizeGameObjectSize - _defaultChangeSizeGameObjectSize;
            } else {
                // Only the first slicing renderer's size is recorded, and OnDisable writes it back
                // to every slicing renderer.
                _defaultVector2 = slicingSpriteRendererList[0].size;
                _defaultStretchVector2 = stretchSpriteRenderer.size;
            }
        }

        /// <summary>
        /// Heights are multiplied from their current values and not from the defaults, so repeated
        /// calls compound until OnDisable restores the recorded sizes.
        /// </summary>
        public void SetupIndicatorSize(float distance) {
            float spriteConst = 2f;
            // Divides out the indicator's own y scale. With localScale.y = 0.5, spriteConst
            // becomes 4, so a distance of 3 turns a height of 1 into 12.
            if (transform.localScale.y != 1f) {
                spriteConst *= 1f / transform.localScale.y;
            }
            
            foreach (var spriteRenderer in slicingSpriteRendererList) {
                spriteRenderer.size = new Vector2(spriteRenderer.size.x, spriteRenderer.size.y * distance * spriteConst);
            }

            // Collapses the stretch sprite to zero height so the tween grows it from nothing.
            stretchSpriteRenderer.size = new Vector2(stretchSpriteRenderer.size.x, 0);
        }

        /// <summary>
        /// Passing isAutoRelease as true makes the indicator return itself to the pool when the
        /// growth finishes; otherwise it stays until something else releases it.
        /// </summary>
        public void SetupIndicator(float changeSizeDuration, bool isAutoRelease = false) {
            // Trigger Change Size
            _duration = changeSizeDuration;
            _isAutoRelease = isAutoRelease;
            StartChangeSize();
        }

        /// <summary>
        /// Tweens a value from 0 to 1 over _duration seconds and stores the id for cancellation.
        /// </summary>
        private void StartChangeSize() {
            // Tween Value
            _changeSizeLeanTweenId = LeanTween
                .value(0, 1f, _duration)
                .setOnUpdate(ChangeSize)
                .setOnComplete(CheckRelease).id;
        }

        /// <summary>
        /// size runs from 0 to 1. In slicing mode the first slicing sprite's size is read on every
        /// update, so the target follows any size set by SetupIndicatorSize.
        /// </summary>
        private void ChangeSize(float size) {
            if (!isUseSlicing) {
                changeSizeGameObject.transform.localScale = _defaultChangeSizeGameObjectSize + (_difSize * size);
            } else {
                stretchSpriteRenderer.size = new Vector2(slicingSpriteRendererList[0].size.x, slicingSpriteRendererList[0].size.y * size);
            }
        }

        private void CheckRelease() {
            // Skips the release when the object is already inactive at completion.
            if (!gameObject.activeSelf) {
                return;
            }

            if (_isAutoRelease) {
                // Removes the indicator from the factory's event list before it goes back to the
                // pool.
                FactorySystem.FactoryController.instance.RemoveFromEventList(this);
                Release();
            }
        }

        /// <summary>
        /// Restoring sizes here lets a pooled instance reappear at its defaults. Resetting
        /// _isAutoRelease means each use has to request release again.
        /// </summary>
        private void OnDisable() {
            LeanTweenHelper.CheckAndCancelLeanTween(_changeSizeLeanTweenId);

            if (!isUseSlicing) {
                transform.localScale = _defaultSize;
                fullSizeGameObject.transform.localScale = _defaultFullSizeGameObjectSize;
                changeSizeGameObject.transform.localScale = _defaultChangeSizeGameObjectSize;
            } else {
                foreach (var spriteRenderers in slicingSpriteRendererList) {
                    spriteRenderers.size = _defaultVector2;
                }
                
                stretchSpriteRenderer.size = _defaultStretchVector2;
            }
            
            _isAutoRelease = false;
        }
    }
}
