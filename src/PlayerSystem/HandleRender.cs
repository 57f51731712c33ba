/*
 * Switches every collected Animator and SpriteRenderer under an object on or off as a group, and
 * _isRender records the current state so repeated calls in the same direction are ignored. Awake
 * gathers the components once. OnEnable either hides them after a 0.1-second LeanTween delay or
 * shows them at once, depending on the serialized flag. OnEnterRender and OnExitRender are public
 * so other components can toggle visibility as objects come into and leave range. OnDisable
 * cancels a pending delayed hide.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;

namespace PlayerSystem
{
    public class HandleRender : MonoBehaviour
    {
        [SerializeField] private bool isRequiredDisableOnEnable = true;
        
        private readonly List<Animator> _animatorList = new List<Animator>();
        private readonly List<SpriteRenderer> _spriteRendererList = new List<SpriteRenderer>();
        private int _delayHideLeanTween;
        private bool _isRender;

        private void Awake()
        {
            // The list includes this object's own Transform, so components on the root are
            // collected too. The default call skips inactive children, so components under them
            // are never toggled.
            foreach (var childTransformElement in GetComponentsInChildren<Transform>().ToList())
            {
                var currentGameObject = (Component) childTransformElement;
                var currentAnimator = currentGameObject.GetComponent<Animator>();
                if (currentAnimator != null)
                    _animatorList.Add(currentAnimator);
                var currentSpriteRenderer = currentGameObject.GetComponent<SpriteRenderer>();
                if (currentSpriteRenderer != null)
                    _spriteRendererList.Add(currentSpriteRenderer);
            }
        }

        private void OnEnable()
        {
            // Setting the flag to true first lets the delayed OnExitRender pass its guard and
            // actually disable everything.
            _isRender = true;
            if (isRequiredDisableOnEnable)
                _delayHideLeanTween = LeanTween.delayedCall(0.1f, OnExitRender).id;
            else
            {
                // Clearing the flag forces OnEnterRender past its guard, so components are
                // re-enabled even if the flag was already true.
                _isRender = false;
                OnEnterRender();
            }
        }

        public void OnExitRender()
        {
            // Already hidden, so nothing is disabled again.
            if (!_isRender)
                return;
            _isRender = false;
            foreach (var animatorElement in  _animatorList)
            {
                animatorElement.enabled = false;
            }
            foreach (var spriteRendererElement in  _spriteRendererList)
            {
                spriteRendererElement.enabled = false;
            }
        }

        public void OnEnterRender()
        {
            if (_isRender)
                return;
            _isRender = true;
            foreach (var animatorElement in _animatorList)
            {
                animatorElement.enabled = true;
            }
            foreach (var spriteRendererElement in _spriteRendererList)
            {
                spriteRendererElement.enabled = true;
            }
        }

        public bool IsRender()
        {
            return _isRender;
        }

        private void OnDisable()
        {
            // Stops a pending delayed hide from firing after the object is disabled.
            LeanTweenHelper.CheckAndCancelLeanTween(_delayHideLeanTween);
        }
    }
}
