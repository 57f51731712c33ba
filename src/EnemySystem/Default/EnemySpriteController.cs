/*
 * Controls how an enemy looks across a main SpriteRenderer, optional part renderers and an
 * optional Live2D Cubism model: tint, fade, a short damage flash and turning to face the player.
 * Subclasses call OnAwakeSetup once to cache the default materials, OnEnableSetup when enabled and
 * ResetVariable when disabled. Timed effects run through LeanTween, and each tween id is stored so
 * the effect can be cancelled before it restarts or on reset. Facing is rechecked from Update
 * about once every quarter second while flipping is enabled.
 */
using System.Collections.Generic;
using CombatSystem;
using Live2D.Cubism.Rendering;
using UnityEngine;
using Utilities;

namespace EnemySystem.Default
{
    public class EnemySpriteController : MonoBehaviour
    {
        [Header("SpriteRenderer")] [SerializeField]
        private SpriteRenderer mainSpriteRenderer;

        [SerializeField] private SpriteRenderer[] partSpriteRenderers;

        [Header("Live2D")] [SerializeField] private GameObject cubismGameObject;

        private CubismRenderer[] _cubismRendererList;
        private Material _defaultMaterial;
        private Material[] _defaultCubismMaterialList;

        /// <summary>
        /// Holds the inverted material from MaterialManager that replaces the materials during a
        /// flash.
        /// </summary>
        private Material whiteMaterial;
        /// <summary>
        /// Restoring reads this list by part index, so it expects one entry per part renderer.
        /// Parts whose shared material is null add no entry.
        /// </summary>
        private List<Material> _defaultMatList = new List<Material>();
        private float _lastTime;
        /// <summary>
        /// Seconds to wait after one facing check before the next is allowed.
        /// </summary>
        private float _preventFlipDuration = 0.25f;
        private bool _canFlip;
        private bool _isEnableFlip;
        private int _flashingLeanTweenId;
        private int _changeColorLeanTweenId;
        private Vector2 _targetPosition;
        private int _changeAlphaLeanTweenId;
        private bool _isFlashing;

        private void Awake()
        {
            // Starts fully transparent. OnEnableSetup then fades it in.
            SetAlphaForPart(0);
        }

        protected void OnAwakeSetup()
        {
            if (cubismGameObject != null)
            {
                _cubismRendererList = cubismGameObject.GetComponentsInChildren<CubismRenderer>();
            }

            AssignedDefaultSprite();
        }

        protected void OnEnableSetup()
        {
            // Fetched on the first enable where the manager exists, then reused.
            if (whiteMaterial == null && MaterialManager.Instance != null)
                whiteMaterial = MaterialManager.Instance.GetInvertedMaterial();
            // Restores default materials in case a flash was still showing when the object was
            // last used.
            StopTakeDamageFlash();
            SetEnableFlip(true);
            _canFlip = true;
            SetColor(Color.white, 0);
            // Fades from invisible to opaque over 1.2 seconds.
            SetAlphaLeanTween(0, 1f, 1.2f);
        }

        private void AssignedDefaultSprite()
        {
            if (mainSpriteRenderer != null)
            {
                // The shared material is stored so restoring puts the same asset back.
                _defaultMaterial = mainSpriteRenderer.sharedMaterial;
            }

            if (_cubismRendererList != null)
            {
                _defaultCubismMaterialList = new Material[_cubismRendererList.Length];
                for (var i = 0; i < _cubismRendererList.Length; i++)
                {
                    _defaultCubismMaterialList[i] = _cubismRendererList[i].Material;
                }
            }

            foreach (var child in partSpriteRenderers)
            {
                if (child.sharedMaterial != null)
                    _defaultMatList.Add(child.sharedMaterial);
            }
        }

        public void SetSprite(Sprite sprite)
        {
            mainSpriteRenderer.sprite = sprite;
        }

        public void PlayTakeDamageFlash()
        {
            // A hit during an active flash is ignored. The flash always ends 0.1 s after the hit
            // that started it.
            if (_isFlashing) return;
            _isFlashing = true;
            SetMaterialForPart(false);
            // The id is kept so ResetVariable can cancel a pending end-of-flash call.
            _flashingLeanTweenId = LeanTween.delayedCall(0.1f, StopTakeDamageFlash).id;
        }

        private void StopTakeDamageFlash()
        {
            SetMaterialForPart(true);
            _isFlashing = false;
        }

        private void SetMaterialForPart(bool isSetToDefault)
        {
            if (isSetToDefault)
            {
                if (mainSpriteRenderer != null)
                {
                    mainSpriteRenderer.sharedMaterial = _defaultMaterial;
                    for (var i = 0; i < partSpriteRenderers.Length; i++)
                    {
                        partSpriteRenderers[i].sharedMaterial = _defaultMatList[i];
                    }
                }

                if (_cubismRendererList != null)
                {
                    for (var i = 0; i < _cubismRendererList.Length; i++)
                    {
                        _cubismRendererList[i].Material = _defaultCubismMaterialList[i];
                    }
                }
            }
            else
            {
                if (mainSpriteRenderer != null)
                {
                    mainSpriteRenderer.sharedMaterial = whiteMaterial;
                    for (var i = 0; i < partSpriteRenderers.Length; i++)
                    {
                        partSpriteRenderers[i].sharedMaterial = whiteMaterial;
                    }
                }

                if (_cubismRendererList != null)
                {
                    // The Cubism flash material is fetched from MaterialManager on each flash.
                    SetCubismMaterial(MaterialManager.Instance.GetCubismInvertedMaterial());
                }
            }
        }

        private void SetCubismMaterial(Material material)
        {
            foreach (var renderer in _cubismRendererList)
            {
                renderer.Material = material;
            }
        }

        public void SetColor(Color color, float duration)
        {
            // Cancels any pending revert, so an earlier timer cannot overwrite this color.
            LeanTweenHelper.CheckAndCancelLeanTween(_changeColorLeanTweenId);
            if (mainSpriteRenderer != null)
            {
                // Assigning the whole color also sets alpha, until the alpha tween next updates
                // it.
                mainSpriteRenderer.color = color;
                foreach (var child in partSpriteRenderers)
                {
                    child.color = color;
                }

                // A duration of zero keeps the color until the next call. A positive duration
                // reverts to white after that many seconds.
                if (duration > 0)
                {
                    _changeColorLeanTweenId = LeanTween.delayedCall(duration, () =>
                    {
                        SetColor(Color.white, 0);
                    }).id;
                }
            }
        }

        public void SetAlphaLeanTween(float startValue, float targetValue, float duration)
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_changeAlphaLeanTweenId);
            // The tween calls SetAlphaForPart every frame with the interpolated value.
            _changeAlphaLeanTweenId = LeanTween.value(startValue, targetValue, duration)
                .setOnUpdate(SetAlphaForPart).id;
        }

        public void CancelAlpha()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_changeAlphaLeanTweenId);
            SetAlphaForPart(1f);
        }

        private void SetAlphaForPart(float alpha)
        {
            if (mainSpriteRenderer != null)
            {
                // Keeps the current RGB and replaces only alpha, so a tint survives a fade.
                mainSpriteRenderer.color = new Color(mainSpriteRenderer.color.r,
                    mainSpriteRenderer.color.g,
                    mainSpriteRenderer.color.b, alpha);
                foreach (var child in partSpriteRenderers)
                {
                    child.color = new Color(child.color.r, child.color.g, child.color.b, alpha);
                }
            }
        }

        public void SetEnableFlip(bool isEnableFlip)
        {
            _isEnableFlip = isEnableFlip;
        }

        private void Update()
        {
            if (!_isEnableFlip) return;
            HandleFlip();
        }

        /// <summary>
        /// First frame: flip and disarm. Later frames add deltaTime until it passes 0.25 s, then
        /// re-arm and reset the timer. The next frame flips again, so facing updates about every
        /// 0.25 s plus one frame.
        /// </summary>
        private void HandleFlip()
        {
            if (_canFlip)
            {
                SetFlip();
                _canFlip = false;
            }

            if (_lastTime > _preventFlipDuration && !_canFlip)
            {
                _canFlip = true;
                _lastTime = 0;
                return;
            }

            _lastTime += Time.deltaTime;
        }

        public Transform GetSpriteTransform()
        {
            return mainSpriteRenderer.transform;
        }

        public void SetFlip()
        {
            var playerPosition = CombatHelper.GetPlayerPositionVector2();
            // A player to the left of the enemy gives 1, which makes the x scale positive.
            var horizontalLookDirection = playerPosition.x < transform.position.x ? 1 : -1;
            // If the sign already matches, the transform is not written.
            if (transform.localScale.x > 0 && horizontalLookDirection > 0) return;
            if (transform.localScale.x < 0 && horizontalLookDirection < 0) return;
            // Abs keeps the scale's size, so only its sign changes.
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * horizontalLookDirection,
                transform.localScale.y, transform.localScale.z);
        }

        protected void ResetVariable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_flashingLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_changeColorLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_changeAlphaLeanTweenId);
            // Left transparent so the next OnEnableSetup can fade the enemy back in.
            SetAlphaForPart(0);
            _isEnableFlip = true;
            _targetPosition = Vector2.zero;
            StopTakeDamageFlash();
        }
    }
}
