using ChestSystem;
using ItemSystem;
using MenuSystem;
using MenuSystem.GameplayMenu;
using MenuSystem.PauseSystem;
using MenuSystem.PrepareScreen;
using MenuSystem.SummaryScreen;
using UnityEngine;

namespace Player
{
    internal static partial class UiPrefab
    {
        static partial void GameplayScreens(GameObject canvas, UIController ui)
        {
            Make.Set(ui, "prepareScreenController", Menu<PrepareScreenController>(canvas, "PrepareScreen"));
            Make.Set(ui, "gameplayHUDController", Menu<GameplayHUDController>(canvas, "GameplayHUD"));
            Make.Set(ui, "itemSelectionController", Menu<ItemSelectionController>(canvas, "ItemSelection", typeof(ItemSelectionInputHandler)));
            Make.Set(ui, "chestOpenMenuController", Menu<ChestOpenMenuController>(canvas, "ChestOpenMenu", typeof(ChestOpenMenuInputHandler)));
            Make.Set(ui, "pauseMenuController", Menu<PauseMenuController>(canvas, "PauseMenu"));
            Make.Set(ui, "summaryScreenController", Menu<SummaryScreenController>(canvas, "SummaryScreen"));
        }
    }
}
