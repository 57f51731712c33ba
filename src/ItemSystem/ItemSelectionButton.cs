/*
 * A pooled UI button for picking an item. Awake creates hidden sync icons once, Setup later gives
 * the button an index and an owner, and SetButtonAppearance fills in its visuals and records
 * whether it reacts to input. Hovering passes the index to the owner, while the select and click
 * animations play only when the button is interactable. Glow changes use unscaled time, so they
 * still run when the time scale is zero. A small data class pairs a button with an item index, a
 * tier flag and a type.
 */
using QFSW.MOP2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MenuSystem;

namespace ItemSystem
{
    public class ItemSelectionButton : PoolableMonoBehaviour, ISelectable, IPointerEnterHandler
    {
        [Header("Data")]

        [SerializeField]
        private Image buttonImage;
        [SerializeField]
        private Text buttonText;
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private Image buttonIcon;
        [SerializeField]
        private GameObject upgradeLabel;
        [SerializeField]
        private GameObject syncRoot;
        [SerializeField]
        private Transform syncLayoutGroup;//these icons will go inside this object with its own layout group
        [SerializeField]
        private GameObject syncIconPrefab;
        [Header("Animations")]

        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private AnimationClip onSelect;

        [SerializeField]
        private AnimationClip onUnselect;

        [SerializeField]
        private AnimationClip onClick;
        [Header("Sprites")]

        [SerializeField]
        private Sprite[] buttonSprites;
        [SerializeField]
        private GameObject tier3Banner;
        [SerializeField]
        private GameObject glow;

        private int _index;
        private bool _isInteractable;
        private IButtonOwner _buttonOwner;

        private void Awake()
        {
            if (syncLayoutGroup == null)
            {
                return;
            }
            // Three icons are made once and reused. SetButtonAppearance fills children by
            // position, so syncableIcons must not hold more entries than this group has children.
            const int SUPPORTER_LIMIT = 3;
            for (int i = 0; i < SUPPORTER_LIMIT; i++)
            {
                GameObject icon = UnityEngine.Object.Instantiate(syncIconPrefab, syncLayoutGroup);
                icon.SetActive(false);
            }
        }

        public GameObject GameObject()
        {
            return gameObject;
        }

        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _index = index;
            _buttonOwner = buttonOwner;
        }

        public void SetButtonAppearance(int buttonTier, string itemName, int itemLevel, string description, Sprite itemIcon, List<Sprite> syncableIcons, bool isInteractable)
        {
            // buttonTier counts from 1: tier 1 uses buttonSprites[0], and tier 3 uses
            // buttonSprites[2] and shows the banner. A tier of 0, or one past the array length,
            // throws.
            buttonImage.sprite = buttonSprites[buttonTier - 1];
            tier3Banner.SetActive(buttonTier >= 3);
            buttonText.text = itemName;

            descriptionText.text = description;
            buttonIcon.sprite = itemIcon;
            if (upgradeLabel != null)
            {
                upgradeLabel.SetActive(itemLevel > 1);
            }
            if (syncRoot != null)
            {
                // syncableIcons must not be null here or in the loop below.
                syncRoot.SetActive(syncableIcons.Count > 0);
            }
            if (syncLayoutGroup != null)
            {
                // Every icon is hidden first so icons left from an earlier use of this pooled
                // button do not stay visible. The first Count children are then filled in order,
                // e.g. two sprites turn on children 0 and 1 only.
                for (int i = 0; i < syncLayoutGroup.childCount; i++)
                {
                    syncLayoutGroup.transform.GetChild(i).gameObject.SetActive(false);
                }

                for (int i = 0; i < syncableIcons.Count; i++)
                {
                    syncLayoutGroup.transform.GetChild(i).GetComponent<Image>().sprite = syncableIcons[i];
                    syncLayoutGroup.transform.GetChild(i).gameObject.SetActive(true);
                }
            }

            // This flag gates SetSelected, OnPointerEnter and OnClick, but SetUnSelected plays
            // whatever its value.
            _isInteractable = isInteractable;
        }

        public void SetAlpha(float alpha)
        {
            // An alpha of zero also turns off interaction, so a fully faded button cannot be used.
            canvasGroup.interactable = alpha > 0;
            canvasGroup.alpha = alpha;
        }

        public void DisableGlow()
        {
            // A duration of 0 sets the alpha at once.
            LeanTween.alpha(glow.GetComponent<RectTransform>(), 0, 0).setIgnoreTimeScale(true);
        }

        public void EnableGlow()
        {
            LeanTween.alpha(glow.GetComponent<RectTransform>(), 1, 0).setIgnoreTimeScale(true);
        }

        /// <summary>
        /// Jumps to full glow, then fades to zero over duration seconds of unscaled time.
        /// </summary>
        public void TweenGlow(float duration)
        {
            EnableGlow();
            LeanTween.alpha(glow.GetComponent<RectTransform>(), 0, duration).setIgnoreTimeScale(true);
        }

        public void SetSelected()
        {
            if (!_isInteractable)
            {
                return;
            }

            // Plays the state named after the clip on layer 0 from its start, so the animator
            // needs states named like the clips.
            animator.Play(onSelect.name, 0, 0f);
        }

        public void SetUnSelected()
        {
            animator.Play(onUnselect.name, 0, 0f);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!_isInteractable)
            {
                return;
            }

            // Hover does not select the button itself. It sends the index set in Setup to the
            // owner, so Setup must run before any hover.
            _buttonOwner.SelectButtonWithIndex(_index);
            
        }

        public void OnClick()
        {
            if (!_isInteractable)
            {
                return;
            }

            animator.Play(onClick.name, 0, 0f);
        }
    }

    public class ItemSelectionChoiceData
    {
        public ItemSelectionButton button { get; set; }

        public int itemIndex { get; set; }

        public bool isTier3 { get; set; }

        public ItemSelectionTypeEnum itemType { get; set; }

        /// <summary>
        /// The defaults are no button, index 0, the Stat type and not tier 3.
        /// </summary>
        public ItemSelectionChoiceData()
        {
            button = null;
            itemIndex = 0;
            itemType = ItemSelectionTypeEnum.Stat;
            isTier3 = false;
        }
    }
}
