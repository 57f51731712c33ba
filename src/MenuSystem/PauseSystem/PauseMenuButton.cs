/*
 * Drives one pause-menu button with two separate selection visuals: text colour through
 * SetTextSelected and SetTextUnSelected, and an Animator clip through SetSelected and
 * SetUnSelected. A caller that wants both must call both pairs. The owner gives the button an
 * index through Setup, and hover or click sends that index to the owner's SelectButtonWithIndex,
 * so Setup must run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MenuSystem.PauseSystem
{
    public class PauseMenuButton : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [Header("Text")]
        [SerializeField]
        private Text buttonText;
        [SerializeField]
        private Color textSelectedColor;
        [SerializeField]
        private Color textUnSelectedColor;
        
        [Header("Animation")]
        [SerializeField]
        private Animator buttonAnimator;
        [SerializeField]
        private AnimationClip buttonSelectedAnimationClip;
        [SerializeField]
        private AnimationClip buttonUnSelectedAnimationClip;
        
        private int _index;
        private IButtonOwner _buttonOwner;
        
        public GameObject GameObject()
        {
            return gameObject;
        }

        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _index = index;
            _buttonOwner = buttonOwner;
        }

        public void SetTextSelected()
        {
            buttonText.color = textSelectedColor;
        }

        public void SetTextUnSelected()
        {
            buttonText.color = textUnSelectedColor;
        }

        public void SetSelected()
        {
            // No layer or start time is passed here, so a state that is already playing is not
            // forced back to its start, unlike the confirmation button.
            buttonAnimator.Play(buttonSelectedAnimationClip.name);
        }

        public void SetUnSelected()
        {
            buttonAnimator.Play(buttonUnSelectedAnimationClip.name);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }
    }
}
