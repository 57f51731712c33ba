/*
 * Animates one pause-confirmation button and reports pointer input back to its owner. The owner
 * gives the button an index through Setup. Hovering or clicking sends that index to the owner's
 * SelectButtonWithIndex, and the owner calls SetSelected or SetUnSelected to play the matching
 * clip. Setup must run before any pointer event reaches the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MenuSystem.PauseSystem
{
    public class PauseConfirmationButton : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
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

        public void SetSelected()
        {
            // The clip plays by name on layer 0 from normalized time 0, so the state restarts and
            // reselecting replays the animation from its beginning.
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
