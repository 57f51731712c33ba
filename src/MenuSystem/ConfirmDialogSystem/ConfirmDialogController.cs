/*
 * Runs a two-button confirm dialog that can be driven by pointer clicks or by keyboard and gamepad
 * through a companion input handler. A caller first passes callbacks and text to SetupButtonEvent,
 * then ShowDisplay fades the dialog in with the cancel button highlighted. Every input path,
 * whether a click, the input handler or Update, first checks the UIController lock for
 * UIType.Confirmation. Keyboard confirm and cancel work by invoking the buttons' own onClick, so
 * both paths run the same callbacks. Closing locks input, optionally fades out, then unlocks and
 * asks UIController to tear the dialog down.
 */
using AudioSystem;
using InputSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.ConfirmDialogSystem
{
    public class ConfirmDialogController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [SerializeField] private GameObject rootObject;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Text displayText;
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button cancelButton;

        /// <summary>
        /// Index 0 holds the confirm button and index 1 the cancel button; _index points into this
        /// array to mark the highlighted one.
        /// </summary>
        private readonly ISelectable[] _allButtons = new ISelectable[2];

        /// <summary>
        /// Fetched in Awake so that Start can call Setup on it; the handler must sit on the same
        /// GameObject.
        /// </summary>
        private ConfirmDialogInputHandler _inputHandler;
        
        /// <summary>
        /// Stored by SetupButtonEvent and read later by CloseMenu to pick between a fade-out and a
        /// short delay.
        /// </summary>
        private bool _isRequiredPlayAnimationOnClose;

        /// <summary>
        /// Highlighted button index. It starts at 0 while Start highlights button 1, and ResetIndex
        /// brings the two back in step.
        /// </summary>
        private int _index;
        
        private void Awake()
        {
            _inputHandler = GetComponent<ConfirmDialogInputHandler>();
        }

        private void Start()
        {
            // Gives the handler its back-reference before any Update can call HandleInput on it.
            _inputHandler.Setup(this);
            
            _allButtons[0] = confirmButton.GetComponent<ISelectable>();
            _allButtons[1] = cancelButton.GetComponent<ISelectable>();
            
            // Cancel is the default highlight, so an accidental confirm press does not accept the
            // dialog.
            _allButtons[1].SetSelected();
            
            rootObject.SetActive(false);
            
            for (int i = 0; i < _allButtons.Length; i++)
            {
                // Each button learns its own array index and owner, so it can report hover back
                // through SelectButtonWithIndex.
                _allButtons[i].Setup(i, this);
            }
        }

        public void SetupButtonEvent(UnityAction confirmButtonEvent, UnityAction cancelButtonEvent, string displayString, bool isRequiredPlayAnimationOnClose, bool isRequiredToCloseMenu)
        {
            _isRequiredPlayAnimationOnClose = isRequiredPlayAnimationOnClose;
            
            // Listeners are cleared first so that reusing the dialog does not stack callbacks from
            // an earlier setup.
            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(() =>
            {
                if (UIController.instance.IsMenuInputLocked(UIType.Confirmation))
                {
                    return;
                }
                
                confirmButtonEvent?.Invoke();
                
                // Confirm closes the dialog only when asked to, but cancel below always closes it.
                if (isRequiredToCloseMenu)
                {
                    CloseMenu();    
                }
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            });
            
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(() =>
            {
                if (UIController.instance.IsMenuInputLocked(UIType.Confirmation))
                {
                    return;
                }
                
                cancelButtonEvent?.Invoke();
                
                CloseMenu();    
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            });

            displayText.text = displayString;
        }

        /// <summary>
        /// Unhighlights whatever is highlighted now, then forces the cancel button (index 1) to be
        /// the highlight.
        /// </summary>
        private void ResetIndex()
        {
            _allButtons[_index].SetUnSelected();
            
            _index = 1;
            
            _allButtons[_index].SetSelected();
        }
        
        public void ShowDisplay(bool isPlayStartAnimation = false)
        {
            canvasGroup.alpha = 0;
            
            rootObject.SetActive(true);
            // Each showing starts on cancel, whatever was highlighted when the dialog last closed.
            ResetIndex();
            
            // The alpha tween runs with time scale ignored, so it still completes when gameplay
            // time is paused.
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(8, 30))
                .setOnUpdate(alpha => { canvasGroup.alpha = alpha; })
                .setIgnoreTimeScale(true)
                .setOnComplete(() =>
                {
                    // Input is unlocked only once the fade-in has finished.
                    UIController.instance.SetIsLockInput(false);
                });
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Confirmation))
            {
                return;
            }
            
            _inputHandler.HandleInput();
            
        }
        
        /// <summary>
        /// called by ConfirmDialogInputHandler when pressed a button
        /// </summary>
        public void OnConfirmSelectedButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Confirmation))
            {
                return;
            }
            
            // Clicks the highlighted button, which then runs the same listener and lock check as a
            // pointer click.
            _allButtons[_index].GameObject().GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// called by ConfirmDialogInputHandler when pressed cancel button
        /// </summary>
        public void OnCancelSelected()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Confirmation))
            {
                return;
            }
            
            // Cancel always targets the cancel button, whichever one is highlighted.
            cancelButton.onClick.Invoke();
        }

        private void CloseMenu()
        {
            // Locks input at once so that no second press can act while the close is in progress.
            UIController.instance.SetIsLockInput(true);
            
            if (_isRequiredPlayAnimationOnClose)
            {
                // The fade runs from alpha 1 to 0, and teardown waits for the fade to finish.
                LeanTween.value(gameObject, 1, 0, LeanTweenHelper.ConvertFrameToSeconds(8, 30))
                    .setOnUpdate(alpha => { canvasGroup.alpha = alpha; })
                    .setIgnoreTimeScale(true)
                    .setOnComplete(() =>
                    {
                        UIController.instance.SetIsLockInput(false);
                        UIController.instance.TeardownSpecificMenu(UIType.Confirmation);
                    });
                
                return;
            }

            // Without the fade, a 0.1 s unscaled delay still separates the lock from the teardown.
            LeanTween.delayedCall(0.1f, () =>
            {
                UIController.instance.SetIsLockInput(false);
                UIController.instance.TeardownSpecificMenu(UIType.Confirmation);
            }).setIgnoreTimeScale(true);
        }

        public void OnHorizontal()
        {
            // With two buttons this toggles the highlight: from 1 it gives (0 + 2) % 2 = 0, and
            // from 0 it gives (-1 + 2) % 2 = 1. Left and right therefore act the same.
            int nextSelectIndex = (_index - 1 + _allButtons.Length) % _allButtons.Length;
            
            SelectButtonWithIndex(nextSelectIndex);
        }

        public void SelectButtonWithIndex(int index)
        {
            // Choosing the button that is already highlighted does nothing, so no hover sound
            // plays.
            if (UIController.instance.IsMenuInputLocked(UIType.Confirmation) || index == _index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);
            
            _allButtons[_index].SetUnSelected();
            _index = index;
            _allButtons[_index].SetSelected();
        }

        public void TeardownDisplay()
        {
            rootObject.SetActive(false);
            
            // InputMapper.ForceAxisUp is called 0.1 s after the dialog is hidden.
            LeanTween.delayedCall(0.1f, () =>
            {
                InputMapper.Instance.ForceAxisUp();
            });
        }
    }

    /// <summary>
    /// Reads InputMapper each frame, while its controller's Update allows it, and turns that input
    /// into calls on the ConfirmDialogController.
    /// </summary>
    public class ConfirmDialogInputHandler : MonoBehaviour
    {
        private ConfirmDialogController _controller;
        
        private float _firstAxisInputDelay;
        private float _currentAxisInputDelay;

        /// <summary>
        /// Must be called before HandleInput, because every input path goes through _controller.
        /// </summary>
        public void Setup(ConfirmDialogController controller)
        {
            _controller = controller;
        }
        
        public void HandleInput()
        {
            ProcessNormalInput();
            ProcessHoldDownInput();
        }

        private void ProcessNormalInput()
        {
            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _controller.OnConfirmSelectedButton();
            }
            
            if (InputMapper.Instance.GetButtonDown("Back"))
            {
                _controller.OnCancelSelected();
            }
            
            float leftRight = InputMapper.Instance.GetAxisDown("HorizontalDpad");
            // A left or right press can come from a button or from the D-pad axis.
            bool isLeft = InputMapper.Instance.GetButtonDown("Left") || leftRight < 0;
            bool isRight = InputMapper.Instance.GetButtonDown("Right") || leftRight > 0;

            if (isLeft || isRight)
            {
                _controller.OnHorizontal();
            }
        }

        /// <summary>
        /// Repeats horizontal movement while a direction is held. Nothing happens until 0.5 s of
        /// hold has built up, then OnHorizontal fires each time another 0.15 s builds up. Only the
        /// initial delay resets on release.
        /// </summary>
        private void ProcessHoldDownInput()
        {
            //use for hold down input as it can work with controller
            float leftRightAxis = InputMapper.Instance.GetAxisRaw("HorizontalDpad");
            
            bool isLeft = InputMapper.Instance.GetButton("Left") || leftRightAxis < 0;
            bool isRight = InputMapper.Instance.GetButton("Right") || leftRightAxis > 0;
            
            if (isLeft || isRight)
            {
                // The first press has already been handled by ProcessNormalInput, so this wait
                // keeps a short tap from also counting as a repeat.
                if (_firstAxisInputDelay < 0.5f)
                {
                    _firstAxisInputDelay += Time.deltaTime;
                    return;
                }
            
                if (_currentAxisInputDelay < 0.15f)
                {
                    _currentAxisInputDelay += Time.deltaTime;
                    return;
                }

                _currentAxisInputDelay = 0f;
                
                _controller.OnHorizontal();
            }
            else
            {
                _firstAxisInputDelay = 0f;
            }
        }
    }
}
