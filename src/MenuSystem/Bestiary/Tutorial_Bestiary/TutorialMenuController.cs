/*
 * Runs the tutorial menu in the same way the bestiary menu works, with no lock states. Start
 * builds one button per tutorial entry and hides the root. ShowDisplay resets the selection and
 * plays the opening clip, and navigation through the input handler or button callbacks moves
 * _index, the highlight and the displayed text. Each entry's text is picked by the platform set
 * through SetPlatform. TeardownDisplay plays the end clip and hides the root again.
 */
using System.Collections.Generic;
using AudioSystem;
using TutorialSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.Bestiary.Tutorial_Bestiary
{
    public class TutorialMenuController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        private TutorialMenuInputHandler _inputHandler;
        private List<ISelectable> _enemyButtonList = new List<ISelectable>();
        
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;
        [SerializeField] private GameObject listButtonViewport;
        [SerializeField] private Transform listButtonParent;
        /// <summary>
        /// Taken from listButtonParent in Awake, so that object must carry a VerticalLayoutGroup
        /// for the scroll padding below.
        /// </summary>
        private VerticalLayoutGroup _layoutGroup;

        [Header("Animations")] 
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip startAnimationClip;
        [SerializeField] private AnimationClip endAnimationClip;

        [Header("Enemy")]
        [SerializeField] private GameObject enemyDisplayRoot;
        [SerializeField] private Text tutorialTitle;
        [SerializeField] private TMPro.TextMeshProUGUI tutorialDescription;
        [SerializeField] private MenuTutorialScriptableObjects tutorialScriptableObjects;

        [Header("Buttons")]
        [SerializeField] private GameObject listButtonPrefabs;
        
        private int _index;
        /// <summary>
        /// Cast to int and used as the index into each entry's tutorialText array. It keeps the
        /// enum's default value until SetPlatform is called.
        /// </summary>
        private Platform _platform;

        private void Awake()
        {
            _inputHandler = GetComponent<TutorialMenuInputHandler>();
            _layoutGroup = listButtonParent.GetComponent<VerticalLayoutGroup>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            // The button count comes from tutorialDatas, but labels come from tutorialName[i], so
            // tutorialName must be at least as long.
            for (var i = 0; i < tutorialScriptableObjects.tutorialDatas.Length; i++)
            {
                var buttonObject = Instantiate(listButtonPrefabs, listButtonParent);

                var enemyName = tutorialScriptableObjects.tutorialName[i];
                
                buttonObject.GetComponent<BestiaryButton>().SetupText(enemyName);
                
                _enemyButtonList.Add(buttonObject.GetComponent<ISelectable>());
                // Setup stores index i and this owner, so hover and click on button i come back as
                // SelectButtonWithIndex(i).
                _enemyButtonList[i].Setup(i,this);
            }
            
            enemyDisplayRoot.SetActive(false);
            
            rootObject.SetActive(false);
        }

        /// <summary>
        /// Only changes the index used by the next UpdateDataDisplay. The text already shown stays
        /// until the selection changes or the menu reopens.
        /// </summary>
        public void SetPlatform(Platform platform)
        {
            _platform = platform;
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            ResetIndex();
            rootObject.SetActive(true);
            
            
            animator.Play(startAnimationClip.name, 0, 0f);

            // Input is released only after the opening clip's full length has passed.
            LeanTween.delayedCall(startAnimationClip.length, () =>
            {
                UIController.instance.SetIsLockInput(false);
            });
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tutorial))
                return;
            
            
            _inputHandler.HandleInput();
        }

        public void SelectButtonWithIndex(int index)
        {
            // The call is ignored while input is locked or when the index is unchanged, which also
            // stops the hover sound from repeating.
            if (UIController.instance.IsMenuInputLocked(UIType.Tutorial) || _index == index)
                return;
            
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuHover);
            
            _enemyButtonList[_index].SetUnSelected();
            _index = index;
            _enemyButtonList[_index].SetSelected();
            
            UpdateDataDisplay();
        }

        public void OnVertical(int indexChange)
        {
            // The wrap works as in the bestiary. With 4 entries, stepping up from 0 gives (0 - 1 +
            // 4) % 4 = 3.
            var newIndex = (_index + indexChange + _enemyButtonList.Count) % _enemyButtonList.Count;
            SelectButtonWithIndex(newIndex);
            UpdateDataDisplay();

            ScrollToSelectedButton();
        }

        /// <summary>
        /// The old highlight is cleared before _index jumps back to 0. Scrolling and the text
        /// update wait 0.05 seconds.
        /// </summary>
        private void ResetIndex()
        {
            _enemyButtonList[_index].SetUnSelected();
            _index = 0;
            _enemyButtonList[_index].SetSelected();

            LeanTween.delayedCall(.05f, () =>
            {
                ScrollToSelectedButton();
                UpdateDataDisplay();
            });
        }

        /// <summary>
        /// Edges are scaled down by 100. diffTop comes down to the button's local y plus the list
        /// parent's y, and a positive value lowers the content until the button's top sits at
        /// -padding.top.
        /// </summary>
        private void ScrollToSelectedButton()
        {
            var selectedButton = _enemyButtonList[_index];
            
            var borderTopLocal = GetBorderTopYLocal(listButtonViewport);
            var borderBottomLocal = GetBorderBottomYLocal(listButtonViewport);

            var borderTopRelative = GetBorderTopYRelative(selectedButton.GameObject()) + borderTopLocal;
            var borderBottomRelative = GetBorderBottomYRelative(selectedButton.GameObject()) - borderBottomLocal;

            var diffTop = borderTopRelative - borderTopLocal;
            
            if (diffTop > 0)
            {
                ScrollToTargetPosition(diffTop * 100 + _layoutGroup.padding.top);
            }

            var diffBottom = borderBottomRelative - borderBottomLocal;

            if (diffBottom < 0)
            {
                ScrollToTargetPosition(diffBottom * 100 - _layoutGroup.padding.bottom);
            }
        }

        /// <summary>
        /// A positive amount lowers the list content, and a negative one raises it.
        /// </summary>
        private void ScrollToTargetPosition(float amount)
        {
            listButtonParent.transform.localPosition = new Vector2(listButtonParent.transform.localPosition.x,
                listButtonParent.transform.localPosition.y - amount);
        }

        /// <summary>
        /// The object's local y is used as its top edge, and the bottom edge subtracts the rect
        /// height from it.
        /// </summary>
        private float GetBorderTopYLocal(GameObject buttonObject)
        {
            var borderY = buttonObject.transform.localPosition / 100;
            
            return borderY.y;
        }

        private float GetBorderBottomYLocal(GameObject buttonObject)
        {
            var sizeDelta = buttonObject.GetComponent<RectTransform>().rect.size / 100;
            var borderY = buttonObject.transform.localPosition / 100;

            return borderY.y - sizeDelta.y;
        }

        private float GetBorderTopYRelative(GameObject buttonObject)
        {
            var positionY = listButtonParent.transform.localPosition.y / 100;
            
            return GetBorderTopYLocal(buttonObject) + positionY;
        }

        private float GetBorderBottomYRelative(GameObject buttonObject)
        {
            var positionY = listButtonParent.transform.localPosition.y / 100;
            
            return GetBorderBottomYLocal(buttonObject) + positionY;
        }
        
        
        private void UpdateDataDisplay()
        {
            
            // Title and text come from parallel arrays indexed by the same _index.
            tutorialTitle.text = tutorialScriptableObjects.tutorialName[_index];
            // Only the first text block of each entry is shown. The platform value picks the
            // variant, so a platform value of 1 reads tutorialText[1].
            var strText =
                tutorialScriptableObjects.tutorialDatas[_index].
                    tutorialTexts[0].
                    tutorialText[(int)_platform];
            tutorialDescription.text = strText;
        }

        public void OnClickMainButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tutorial))
                return;
            
            // Input is locked before closing, so repeated Back presses during the exit do nothing.
            UIController.instance.SetIsLockInput(true);
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuExit);
            UIController.instance.CloseMenu();
        }

        public void TeardownDisplay()
        {
    
            // After 0.1 seconds ForceAxisUp clears any held axis, so it does not carry into the
            // next menu.
            LeanTween.delayedCall(.1f, () =>
            {
                SingletonMonoBehaviour<InputSystem.InputMapper>.Instance.ForceAxisUp();
            });
            
            animator.Play(endAnimationClip.name, 0, 0f);

            // Once the end clip has finished, the root and text panel are hidden and input is
            // released.
            LeanTween.delayedCall(endAnimationClip.length, () =>
            {
                rootObject.SetActive(false);
                enemyDisplayRoot.SetActive(false);
                UIController.instance.SetIsLockInput(false);
            });
        }
    }
}
