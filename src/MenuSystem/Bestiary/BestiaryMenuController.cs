/*
 * Runs the bestiary menu. Start builds one list button per enemy data entry and hides the root.
 * ShowDisplay refreshes lock states, resets the selection to the first entry, plays the opening
 * clip and releases UI input once the clip's length has passed. Navigation comes from
 * BestiaryMenuInputHandler through OnVertical, and from the buttons through SelectButtonWithIndex.
 * Both move the shared _index, the highlighted button and the detail panel, and
 * ScrollToSelectedButton shifts the list content so the selection stays in the viewport. Closing
 * goes through OnClickMainButton, and TeardownDisplay plays the end clip before hiding everything
 * again.
 */
using System.Collections.Generic;
using AudioSystem;
using ItemSystem;
using MenuSystem.Bestiary.Enemy;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.Bestiary
{
    public class BestiaryMenuController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        /// <summary>
        /// Fetched in Awake from the same GameObject. Start then hands it this controller, so Awake
        /// must have run before Setup.
        /// </summary>
        private BestiaryMenuInputHandler _inputHandler;
        /// <summary>
        /// Button i stands for enemyDataContainer.dataList[i]. OnChangeList and UpdateDataDisplay
        /// rely on this matching order, which Start sets up.
        /// </summary>
        private List<ISelectable> _enemyButtonList = new List<ISelectable>();
        
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;
        [SerializeField] private GameObject listButtonViewport;
        [SerializeField] private Transform listButtonParent;
        [SerializeField] private VerticalLayoutGroup layoutGroup;

        [Header("Animations")]
        [SerializeField] private GameObject bestiaryAnimationDisplay;
        /// <summary>
        /// Found under the instantiated display prefab. Its parent object is shown or hidden as a
        /// whole when the menu opens or closes.
        /// </summary>
        private Animator _enemyAnimationDisplay;
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip startAnimationClip;
        [SerializeField] private AnimationClip endAnimationClip;

        [Header("Enemy")]
        [SerializeField] private GameObject unlockText;
        [SerializeField] private GameObject enemyDisplayRoot;
        [SerializeField] private Text enemyNameTextDisplay;
        [SerializeField] private Text enemyHealthTextDisplay;
        [SerializeField] private Text enemyAttackTextDisplay;
        [SerializeField] private Text enemyLocationFoundTextDisplay;
        [SerializeField] private Text enemyDescriptionTextDisplay;
        [SerializeField] private EnemyDataContainer enemyDataContainer;

        [Header("Buttons")]
        [SerializeField] private GameObject listButtonPrefabs;
        
        /// <summary>
        /// The highlighted entry, shared by selection, scrolling and the detail panel.
        /// </summary>
        private int _index = 0;

        private void Awake()
        {
            _inputHandler = GetComponent<BestiaryMenuInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);
            _enemyAnimationDisplay = Instantiate(bestiaryAnimationDisplay).GetComponentInChildren<Animator>();
            _enemyAnimationDisplay.transform.parent.gameObject.SetActive(false);
            
            // The container needs at least one entry, because OnChangeList selects index 0 and
            // OnVertical divides by the button count.
            for (var i = 0; i < enemyDataContainer.dataList.Length; i++)
            {
                var buttonObject = Instantiate(listButtonPrefabs, listButtonParent);

                var enemyName = enemyDataContainer.dataList[i].enemyName;
                var enemyButtonSprite = enemyDataContainer.dataList[i].enemyButtonSprite;
                
                buttonObject.GetComponent<BestiaryButton>().SetupText(enemyName);
                buttonObject.GetComponent<BestiaryButton>().SetupImage(enemyButtonSprite);
                
                _enemyButtonList.Add(buttonObject.GetComponent<ISelectable>());
                // Setup gives the button its own index and this owner, so its pointer events can
                // call back SelectButtonWithIndex(i).
                _enemyButtonList[i].Setup(i,this);
            }
            
            // This is the closed-menu state: details hidden, unlock hint shown and root inactive.
            // TeardownDisplay restores the same state.
            enemyDisplayRoot.SetActive(false);
            unlockText.SetActive(true);
            
            rootObject.SetActive(false);
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            // Lock states and the selection are refreshed before the root becomes visible, so
            // unlocks made since the last visit show up.
            OnChangeList();
            rootObject.SetActive(true);
            
            
            // Playing from normalized time 0 on layer 0 restarts the clip even if it was already
            // running.
            animator.Play(startAnimationClip.name, 0, 0f);

            // Input is released only after the opening clip's full length, so navigation cannot
            // start mid-animation.
            LeanTween.delayedCall(startAnimationClip.length, () =>
            {
                UIController.instance.SetIsLockInput(false);
            });
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Bestiary))
                return;
            
            
            _inputHandler.HandleInput();
        }

        public void SelectButtonWithIndex(int index)
        {
            // The call is ignored while input is locked or when the index is already selected, so
            // hovering the current button replays no sound.
            if (UIController.instance.IsMenuInputLocked(UIType.Bestiary) || _index == index)
                return;
            
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuHover);
            
            // The old button is unselected before _index changes. Otherwise the old highlight
            // would be left behind.
            _enemyButtonList[_index].SetUnSelected();
            _index = index;
            _enemyButtonList[_index].SetSelected();
            
            UpdateDataDisplay();
        }

        public void OnVertical(int indexChange)
        {
            // Adding Count before the modulo wraps both ends. With 5 buttons, -1 from index 0
            // gives (0 - 1 + 5) % 5 = 4, and +1 from 4 gives (4 + 1 + 5) % 5 = 0.
            var newIndex = (_index + indexChange + _enemyButtonList.Count) % _enemyButtonList.Count;
            SelectButtonWithIndex(newIndex);
            // The display and scroll still run when SelectButtonWithIndex returned early.
            UpdateDataDisplay();

            ScrollToSelectedButton();
        }

        private void OnChangeList()
        {
            for (var i = 0; i < _enemyButtonList.Count; i++)
            {
                var enemyEnum = enemyDataContainer.dataList[i].enemyEntityEnum;
                // Unlock state is looked up by the entry's enemy enum value, not by its position
                // in the list.
                var isEnemyUnlocked = ConstantData.IsUnlockBestiaryEntries[(int)enemyEnum];
                
                _enemyButtonList[i].GameObject().GetComponent<BestiaryButton>().ToggleLock(!isEnemyUnlocked);
            }
            
            // Every opening starts again from the first entry.
            _enemyButtonList[_index].SetUnSelected();
            _index = 0;
            _enemyButtonList[_index].SetSelected();

            _enemyAnimationDisplay.transform.parent.gameObject.SetActive(true);

            
            // Scrolling and the detail update are delayed by 0.05 seconds instead of running in
            // the frame the root is turned on.
            LeanTween.delayedCall(.05f, () =>
            {
                ScrollToSelectedButton();
                UpdateDataDisplay();
            });
        }

        /// <summary>
        /// Positions are divided by 100 into one scale. borderTopLocal is added and then
        /// subtracted, so diffTop is the button's local y plus the list parent's y. For a button at
        /// -50 and a parent at 80, diffTop = -0.5 + 0.8 = 0.3, which scrolls by 30 plus the top
        /// padding, and the button's top ends at -padding.
        /// </summary>
        private void ScrollToSelectedButton()
        {
            var selectedButton = _enemyButtonList[_index];
            
            var borderTopLocal = GetBorderTopYLocal(listButtonViewport);
            var borderBottomLocal = GetBorderBottomYLocal(listButtonViewport);

            var borderTopRelative = GetBorderTopYRelative(selectedButton.GameObject()) + borderTopLocal;
            var borderBottomRelative = GetBorderBottomYRelative(selectedButton.GameObject());

            var diffTop = borderTopRelative - borderTopLocal;
            
            if (diffTop > 0)
            {
                ScrollToTargetPosition(diffTop * 100 + layoutGroup.padding.top);
            }

            // The bottom is compared with the viewport's bottom edge. Take a viewport at y 0 with
            // height 300 (bottom -3) and a 50-high button at -280 with the parent at 0: the
            // button's bottom is -3.3, diffBottom is -0.3, and the parent moves up by 30 plus the
            // bottom padding.
            var diffBottom = borderBottomRelative - borderBottomLocal;

            if (diffBottom < 0)
            {
                ScrollToTargetPosition(diffBottom * 100 - layoutGroup.padding.bottom);
            }
        }

        /// <summary>
        /// Moves the list content, not the viewport. A positive amount lowers the content, and a
        /// negative amount raises it.
        /// </summary>
        private void ScrollToTargetPosition(float amount)
        {
            listButtonParent.transform.localPosition = new Vector2(listButtonParent.transform.localPosition.x,
                listButtonParent.transform.localPosition.y - amount);
        }

        /// <summary>
        /// The object's local y is treated as its top edge, so the bottom edge below is that value
        /// minus the rect height. This is also used for the viewport, not only buttons.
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
            // The list parent's offset is added so the button's edge reflects the current scroll.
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
            var enemyEnum = enemyDataContainer.dataList[_index].enemyEntityEnum;
            // Unlock state is read by enemy enum, as in OnChangeList.
            var isEnemyUnlocked = ConstantData.IsUnlockBestiaryEntries[(int)enemyEnum];
            
            // For a locked entry the enemy display is hidden and the unlock hint is shown.
            if (!isEnemyUnlocked)
            {
                _enemyAnimationDisplay.gameObject.SetActive(false);
                enemyDisplayRoot.SetActive(false);
                unlockText.SetActive(true);
                return;
            }
            
            _enemyAnimationDisplay.gameObject.SetActive(true);
            // One shared Animator is reused: its controller, name, position and scale are swapped
            // for each entry.
            _enemyAnimationDisplay.runtimeAnimatorController = enemyDataContainer.dataList[_index].enemyAnimatorBestiary;
            var newAnimationPosition = (Vector3)enemyDataContainer.dataList[_index].animationPosition;
            // The z value is fixed at 2 whatever the entry's 2D position is.
            newAnimationPosition.z = 2;

            _enemyAnimationDisplay.gameObject.name = enemyDataContainer.dataList[_index].enemyName + "Bestiary";
            _enemyAnimationDisplay.gameObject.transform.localPosition = newAnimationPosition;
            // animationSpriteScaling is applied equally to x and y, and the Vector2 cast leaves z
            // at 0.
            _enemyAnimationDisplay.gameObject.transform.localScale = (Vector3)(enemyDataContainer.dataList[_index].animationSpriteScaling * Vector2.one);
            
            
            enemyDisplayRoot.SetActive(true);
            unlockText.SetActive(false);
            
            enemyNameTextDisplay.text = enemyDataContainer.dataList[_index].enemyName;
            enemyHealthTextDisplay.text = "Health : " + enemyDataContainer.dataList[_index].enemyHealthType;
            enemyAttackTextDisplay.text = "Attack : " + enemyDataContainer.dataList[_index].enemyAttackDescription;
            enemyLocationFoundTextDisplay.text = "Location found : " + enemyDataContainer.dataList[_index].enemyLocationFoundDescription;
            enemyDescriptionTextDisplay.text = enemyDataContainer.dataList[_index].enemySummaryDescription;
        }

        public void OnClickMainButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Bestiary))
                return;
            
            // Input is locked before closing, so repeated Back presses during the exit are
            // ignored.
            UIController.instance.SetIsLockInput(true);
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuExit);
            UIController.instance.CloseMenu();
        }

        public void TeardownDisplay()
        {
            // The enemy animation is hidden at once, before the end clip plays.
            _enemyAnimationDisplay.transform.parent.gameObject.SetActive(false);
            
            // ForceAxisUp runs 0.1 seconds later, so an axis still held when closing is released.
            LeanTween.delayedCall(.1f, () =>
            {
                SingletonMonoBehaviour<InputSystem.InputMapper>.Instance.ForceAxisUp();
            });
            
            animator.Play(endAnimationClip.name, 0, 0f);

            // After the end clip, the menu goes back to its closed state and input is released.
            LeanTween.delayedCall(endAnimationClip.length, () =>
            {
                rootObject.SetActive(false);
                enemyDisplayRoot.SetActive(false);
                unlockText.SetActive(true);
                UIController.instance.SetIsLockInput(false);
            });
        }
    }
}
