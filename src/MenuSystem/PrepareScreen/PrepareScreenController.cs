/*
 * Runs the pre-game countdown. ShowDisplay shows the root, locks menu input and starts a coroutine
 * that steps prepareTextSprite through six sprites at fixed intervals. The coroutine starts
 * gameplay on the last sprite and then asks UIController to tear down the Prepare menu.
 * TeardownDisplay stops any running sequence and hides the root, and Start calls it so the screen
 * begins hidden.
 */
using System.Collections;
using AudioSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.PrepareScreen
{
    public class PrepareScreenController : MonoBehaviour, IMenuUI
    {
        [Header("Root Object")]
        [SerializeField]
        private GameObject rootObject;

        [Header("Prepare text")]
        [SerializeField]
        private Image prepareTextSprite;
        [SerializeField]
        private Sprite[] prepareSprites;
        
        private Coroutine _currentSequence;
        
        private void Start()
        {
            TeardownDisplay();
        }
        
        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);
            UIController.instance.SetIsLockInput(true);
            // The handle is kept so that StopSequence can cancel the countdown if the screen is
            // torn down early.
            _currentSequence = StartCoroutine(StartDelaySequence());
        }

        private IEnumerator StartDelaySequence()
        {
            prepareTextSprite.gameObject.SetActive(false);
            // Each step waits 0.8888889 s. Sprite 0 appears after one wait, sprite 5 and
            // StartGamePlay after six waits (about 5.33 s), and the teardown request after seven
            // (about 6.22 s). prepareSprites therefore needs at least six entries.
            yield return new WaitForSeconds(0.8888889f);
            prepareTextSprite.gameObject.SetActive(true);
            SetSequence(0, true);
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxGame54321);
            yield return new WaitForSeconds(0.8888889f);
            SetSequence(1, true);
            yield return new WaitForSeconds(0.8888889f);
            SetSequence(2, true);
            yield return new WaitForSeconds(0.8888889f);
            SetSequence(3, true);
            yield return new WaitForSeconds(0.8888889f);
            SetSequence(4, true);
            yield return new WaitForSeconds(0.8888889f);
            SetSequence(5, true);
            UIController.instance.GetGameStateController().StartGamePlay();
            yield return new WaitForSeconds(0.8888889f);
            UIController.instance.TeardownSpecificMenu(UIType.Prepare);
        }

        private void SetSequence(int index, bool isScale)
        {
            if (isScale)
            {
                // Each sprite starts at three times its size and shrinks to normal over 0.5555556
                // s, which ends before the next 0.8888889 s step.
                prepareTextSprite.gameObject.transform.localScale = Vector3.one * 3f;
                LeanTween.scale(prepareTextSprite.gameObject, Vector3.one, 0.5555556f).setEase(LeanTweenType.easeInQuart);
            }
            prepareTextSprite.sprite = prepareSprites[index];
        }

        private void StopSequence()
        {
            // Covers the teardown called from Start, when no sequence has begun yet.
            if (_currentSequence == null)
                return;
            
            StopCoroutine(_currentSequence);
            _currentSequence = null;
        }

        public void TeardownDisplay()
        {
            StopSequence();
            rootObject.SetActive(false);
        }
    }
}
