/*
 * Shows a single-button notice dialog. Its button, or an Interact or Back press in Update, closes
 * the menu through UIController unless UIType.OK input is locked. Showing and hiding each set a
 * 0.1 s input lock through UIController.
 */
using AudioSystem;
using InputSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.ConfirmDialogSystem
{
    public class OKDialogController : MonoBehaviour, IMenuUI
    {
        [SerializeField] private GameObject rootObject;
        
        [SerializeField] private Button confirmButton;

        private void Start()
        {
            confirmButton.onClick.AddListener(() =>
            {
                if (UIController.instance.IsMenuInputLocked(UIType.OK))
                {
                    return;
                }
                
                UIController.instance.CloseMenu();
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            });
            
            rootObject.SetActive(false);
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.OK))
            {
                return;
            }
            
            // Both Interact and Back act as the only button, so either one closes the dialog.
            if (InputMapper.Instance.GetButtonDown("Interact") || InputMapper.Instance.GetButtonDown("Back"))
            {
                confirmButton.onClick.Invoke();
            }
        }

        public void ShowDisplay(bool isPlayStartAnimation = false)
        {
            rootObject.SetActive(true);
            UIController.instance.SetLockInputDuration(0.1f, false);
        }
      
        public void TeardownDisplay()
        {
            rootObject.SetActive(false);
            UIController.instance.SetLockInputDuration(0.1f, false);
        }
    }
}
