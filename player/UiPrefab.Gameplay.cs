using System;
using System.Linq;
using ChestSystem;
using EnemiesSystem;
using ItemSystem;
using MenuSystem;
using MenuSystem.Bestiary.Enemy;
using MenuSystem.GameplayMenu;
using MenuSystem.ItemSelectionMenu;
using MenuSystem.PauseSystem;
using MenuSystem.PrepareScreen;
using MenuSystem.SummaryScreen;
using TMPro;
using TutorialSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace Player
{
    internal static partial class UiPrefab
    {
        static partial void GameplayScreens(GameObject canvas, UIController ui)
        {
            Make.Set(ui, "prepareScreenController", Menu<PrepareScreenController>(canvas, "PrepareScreen", null,
                ("prepareSprites", new[] { "5", "4", "3", "2", "1", "Go" }.Select(n => new Sprite { name = n }).ToArray())));
            Make.Set(ui, "gameplayHUDController", Menu<GameplayHUDController>(canvas, "GameplayHUD", null,
                ("topSkillIconPrefab", Host.BuildAsset(() =>
                {
                    GameObject icon = Make.Obj("SkillIcon", (Transform)null, true, true);
                    Make.Add<Image>(icon);
                    return icon;
                })),
                ("bossData", Make.Data<EnemyDataContainer>("BossData", ("dataList", Enum.GetNames(typeof(BossEntityEnum))
                    .Select(n => Make.Data<EnemyDataScriptableObject>(n, ("enemyName", n))).ToArray()))),
                ("tutorialScriptableObjects", Make.Data<TutorialScriptableObjects>("Tutorials", ("tutorialDatas", Enum.GetNames(typeof(TutorialEnum))
                    .Skip(1).Select(n => new TutorialData
                    {
                        tutorialTexts = new[] { new TutorialText { tutorialText = Enum.GetNames(typeof(Platform)).Select(p => n + " tutorial").ToArray() } }
                    }).ToArray()))),
                ("tutorialPrefabs", Host.BuildAsset(() =>
                {
                    GameObject line = Make.Obj("TutorialLine", (Transform)null, true, true);
                    Make.Add<CanvasGroup>(line);
                    Make.Child<TextMeshProUGUI>(line, "TutorialText");
                    Make.Add<TutorialObjectController>(line);
                    return line;
                }))));
            var hud = (GameplayHUDController)Get(ui, "gameplayHUDController");
            ((Text)Get(hud, "warningSign")).transform.SetParent(((GameObject)Get(hud, "warningSignRoot")).transform, false);
            ((Image)Get(hud, "bossHealthBarImage")).transform.SetParent(((GameObject)Get(hud, "bossHealthBarRootObject")).transform, false);

            var itemSelection = Menu<ItemSelectionController>(canvas, "ItemSelection", typeof(ItemSelectionInputHandler));
            var skillDetail = (GameObject)Get(itemSelection, "skillDetailPanel");
            Make.Add<CanvasGroup>(skillDetail);
            Make.Add<ItemSelectionController>(itemSelection.gameObject,
                ("itemSelectionButtons", Enumerable.Range(1, 3).Select(i => Card((GameObject)Get(itemSelection, "itemListPanel"), i)).ToArray()),
                ("rerollButton", Button<CustomizableButton>(Root(itemSelection), "RerollButton", "Reroll")),
                ("syncDetailControllers", Enumerable.Range(1, 2).Select(i =>
                {
                    var sync = Make.Add<ItemSelectionSyncDetailController>(Make.Obj("SyncDetail" + i, (GameObject)Get(itemSelection, "syncDetailRoot"), true, true));
                    Host.FillPlaceholders(sync, sync.transform);
                    return sync;
                }).ToArray()),
                ("pathControllers", Enumerable.Range(1, 2).Select(i =>
                {
                    var path = Button<ItemSelectionPathController>(skillDetail, "Path" + i, "Path " + i);
                    for (int image = 0; image < 6; image++) Make.Child<Image>(path.gameObject, "PathImage" + image);
                    return path;
                }).ToArray()));
            Make.Set(ui, "itemSelectionController", itemSelection);

            var chest = Menu<ChestOpenMenuController>(canvas, "ChestOpenMenu", typeof(ChestOpenMenuInputHandler));
            Make.Set(chest, "chestOpenMenuButtonControllerList", new[]
                { Button<CustomizableButton>(Root(chest), "TakeButton", "Take"), Button<CustomizableButton>(Root(chest), "DiscardButton", "Discard") });
            Make.Set(ui, "chestOpenMenuController", chest);

            var pause = Menu<PauseMenuController>(canvas, "PauseMenu");
            var confirmation = (GameObject)Get(pause, "confirmationRootObject");
            ((Text)Get(pause, "confirmationText")).transform.SetParent(confirmation.transform, false);
            Make.Add<PauseMenuController>(pause.gameObject,
                ("resumeButton", Button<PauseMenuButton>(Root(pause), "ResumeButton", "Resume")),
                ("optionButton", Button<PauseMenuButton>(Root(pause), "PauseOptionButton", "Options")),
                ("quitButton", Button<PauseMenuButton>(Root(pause), "QuitToMenuButton", "Quit to menu")),
                ("confirmButton", Button<PauseConfirmationButton>(confirmation, "ConfirmQuitButton", "Yes")),
                ("cancelButton", Button<PauseConfirmationButton>(confirmation, "CancelQuitButton", "No")));
            Make.Set(ui, "pauseMenuController", pause);

            var summary = Menu<SummaryScreenController>(canvas, "SummaryScreen");
            Make.Set(summary, "continueButton", Button<SummaryScreenButton>(Root(summary), "ContinueButton", "Continue"));
            Make.Set(ui, "summaryScreenController", summary);
        }

        /// <summary>A level-up card: its combination icons (made from syncIconPrefab) and its tier-3 glow are images.</summary>
        private static ItemSelectionButton Card(GameObject panel, int number)
        {
            var card = Button<ItemSelectionButton>(panel, "Choice" + number, "Choice " + number);
            Make.Add<Image>((GameObject)Get(card, "syncIconPrefab"));
            Make.Add<Image>((GameObject)Get(card, "glow"));
            return card;
        }

        private static GameObject Root(MonoBehaviour menu) => (GameObject)Get(menu, "rootObject");
    }
}
