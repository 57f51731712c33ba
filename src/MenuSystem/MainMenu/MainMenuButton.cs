/*
 * Main menu button that restarts its selected or unselected animation clip when its owner changes
 * the selection, and forwards pointer hover and click to the owner as its index. Setup must be
 * called before pointer events arrive.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MenuSystem.MainMenu
{
    public class MainMenuButton : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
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
            // Plays the clip's name as a state on layer 0 from normalized time 0, so reselecting
            // restarts the animation; the Animator needs a state with that name.
            buttonAnimator.Play(buttonSelectedAnimationClip.name, 0, 0);
        }

        public void SetUnSelected()
        {
            buttonAnimator.Play(buttonUnSelectedAnimationClip.name, 0, 0);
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
