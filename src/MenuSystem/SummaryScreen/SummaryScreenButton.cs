/*
 * Shows a summary-screen button's selected state by playing an animation clip, and reports pointer
 * hover and click to an owner by index, which Setup must store before any pointer event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MenuSystem.SummaryScreen
{
    public class SummaryScreenButton : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [Header("Animation")]
        [SerializeField] private Animator buttonAnimator;
        [SerializeField] private AnimationClip buttonSelectedAnimationClip;
        [SerializeField] private AnimationClip buttonUnSelectedAnimationClip;

        // program
        private int _index;
        private IButtonOwner _buttonOwner;

        public GameObject GameObject() => gameObject;

        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _index = index;
            _buttonOwner = buttonOwner;
        }

        public void SetSelected()
        {
            // The Animator is asked for a state named after the clip, on layer 0 from normalized
            // time 0, so each call restarts the animation from its first frame.
            buttonAnimator.Play(buttonSelectedAnimationClip.name, 0, 0f);
        }

        public void SetUnSelected()
        {
            buttonAnimator.Play(buttonUnSelectedAnimationClip.name, 0, 0f);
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
