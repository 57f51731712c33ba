using AudioSystem;
using FactorySystem;
using InputSystem;
using PlayerSystem;
using TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.SummaryScreen
{
    /// <summary>
    /// Results of the run, shown when the player dies or every boss of the stage is dead. A cleared
    /// stage is recorded here, before game over saves. Continuing is possible once the game is in
    /// the game over state, which has banked the run's resources; it goes back to the main menu.
    /// </summary>
    public class SummaryScreenController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;
        [SerializeField] private CanvasGroup canvasGroup;

        [Header("Result")]
        [SerializeField] private Text resultTitleText;
        [SerializeField] private Text timeText;
        [SerializeField] private Text levelText;
        [SerializeField] private Text killCountText;
        [SerializeField] private Text woodText;
        [SerializeField] private Text ironText;
        [SerializeField] private Text goldText;

        [Header("Buttons")]
        [SerializeField] private SummaryScreenButton continueButton;

        private ISelectable[] _allButtons;
        private int _index;

        private void Start()
        {
            _allButtons = new ISelectable[] { continueButton };

            for (int i = 0; i < _allButtons.Length; i++)
            {
                _allButtons[i].Setup(i, this);
            }

            continueButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(0);
                OnClickContinue();
            });

            rootObject.SetActive(false);
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            UIController.instance.SetIsLockInput(true);

            bool isStageClear = FactoryController.instance.IsAllBossDead();
            if (isStageClear)
            {
                RecordStageClear();
            }

            AudioController.Instance.PlayBgm(isStageClear ? Globals.WinBgmStringKey : Globals.LoseBgmStringKey, false);

            resultTitleText.text = isStageClear ? "STAGE CLEAR" : "GAME OVER";
            // For example 754 seconds shows as 12:34.
            timeText.text = $"{ConstantData.secondTimer / 60:00}:{ConstantData.secondTimer % 60:00}";
            levelText.text = PlayerDataManager.Instance.GetCurrentLevel().ToString();
            killCountText.text = PlayerDataManager.Instance.GetKillCount().ToString();
            woodText.text = ConstantData.ResourceInGameWood.ToString();
            ironText.text = ConstantData.ResourceInGameIron.ToString();
            goldText.text = ConstantData.ResourceInGameGold.ToString();

            rootObject.SetActive(true);
            ResetIndex();

            canvasGroup.alpha = 0;
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(16, 30))
                .setOnUpdate((float alpha) => { canvasGroup.alpha = alpha; })
                .setEase(LeanTweenType.easeOutQuint)
                .setIgnoreTimeScale(true)
                .setOnComplete(() => { UIController.instance.SetIsLockInput(false); });
        }

        /// <summary>
        /// Marks the stage, and the stage with this weapon, as finished, and unlocks the next stage
        /// with the main menu's notice when it was still locked.
        /// </summary>
        private void RecordStageClear()
        {
            ConstantData.FinishedStage[ConstantData.StageIndex] = true;
            ConstantData.FinishStageWithWeapon[(int)ConstantData.StartWeapon] = true;

            int nextStageIndex = ConstantData.StageIndex + 1;
            if (nextStageIndex < ConstantData.UnlockedStage.Length && !ConstantData.UnlockedStage[nextStageIndex])
            {
                ConstantData.UnlockedStage[nextStageIndex] = true;
                ConstantData.IsShowStageUnlocked = true;
            }
        }

        private void Update()
        {
            // The screen opens during gameplay; it answers only after game over has banked the
            // run.
            if (UIController.instance.IsMenuInputLocked(UIType.SummaryScreen) || ConstantData.currentGameState != GameState.GameOverState)
            {
                return;
            }

            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                _allButtons[_index].GameObject().GetComponent<Button>().onClick.Invoke();
            }
        }

        private void ResetIndex()
        {
            _allButtons[_index].SetUnSelected();
            _index = 0;
            _allButtons[_index].SetSelected();
        }

        public void SelectButtonWithIndex(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.SummaryScreen) || _index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            _allButtons[_index].SetUnSelected();
            _index = index;
            _allButtons[_index].SetSelected();
        }

        /// <summary>
        /// Fades to black and, at full black, goes back to the main menu, which tears this screen
        /// down.
        /// </summary>
        private void OnClickContinue()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.SummaryScreen) || ConstantData.currentGameState != GameState.GameOverState)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            UIController.instance.SetIsLockInput(true);

            float fadeDuration = LeanTweenHelper.ConvertFrameToSeconds(15, 30);
            TransitionController.Instance.StartFade(fadeDuration, fadeDuration, fadeDuration, LeanTweenType.linear);
            LeanTween.delayedCall(fadeDuration, () =>
            {
                UIController.instance.GetGameStateController().GoToMenuStateWithoutSplashScreen();
            }).setIgnoreTimeScale(true);
        }

        public void TeardownDisplay()
        {
            rootObject.SetActive(false);

            // The axis state is reset shortly after closing, so a held stick does not carry into
            // the next menu.
            LeanTween.delayedCall(0.1f, () => InputMapper.Instance.ForceAxisUp()).setIgnoreTimeScale(true);
        }
    }
}
