using MenuSystem;
using MenuSystem.Bestiary;
using MenuSystem.Bestiary.Tutorial_Bestiary;
using MenuSystem.BuildingHub;
using MenuSystem.CharacterSelectionMenu;
using MenuSystem.ConfirmDialogSystem;
using MenuSystem.CreditsMenu;
using MenuSystem.OptionMenu;
using MenuSystem.StageSelectionMenu;
using MenuSystem.WeaponSelectionMenu;
using SaveSystem;
using UnityEngine;

namespace Player
{
    internal static partial class UiPrefab
    {
        static partial void MenuScreens(GameObject canvas, UIController ui)
        {
            var weaponSelection = Menu<WeaponSelectionMenuController>(canvas, "WeaponSelectionMenu", typeof(WeaponSelectionInputHandler));
            var stageSelection = Menu<StageSelectionMenuController>(canvas, "StageSelectionMenu", typeof(StageSelectionInputHandler));
            var characterSelection = Menu<CharacterSelectionMenuController>(canvas, "CharacterSelectionMenu", typeof(CharacterSelectionInputHandler));
            Make.Set(Get(ui, "mainMenuController"), "characterSelectionMenuController", characterSelection);
            Make.Set(characterSelection, "weaponSelectionMenuController", weaponSelection);
            Make.Set(weaponSelection, "characterSelectionMenuController", characterSelection);
            Make.Set(weaponSelection, "stageSelectionMenuController", stageSelection);
            Make.Set(stageSelection, "weaponSelectionMenuController", weaponSelection);

            Make.Set(ui, "buildingHubController", Menu<BuildingHubController>(canvas, "BuildingHub", typeof(BuildingHubInputHandler)));
            Make.Set(ui, "townHallController", Menu<TownHallController>(canvas, "TownHall", typeof(TownHallInputHandler)));
            Make.Set(ui, "blacksmithController", Menu<BlacksmithController>(canvas, "Blacksmith", typeof(BlacksmithInputHandler)));
            Make.Set(ui, "marketplaceController", Menu<MarketplaceController>(canvas, "Marketplace", typeof(MarketplaceInputHandler)));
            Make.Set(ui, "templeController", Menu<TempleController>(canvas, "Temple", typeof(TempleInputHandler)));
            Make.Set(ui, "tavernController", Menu<TavernController>(canvas, "Tavern", typeof(TavernInputHandler)));
            Make.Set(ui, "windmillController", Menu<WindmillController>(canvas, "Windmill", typeof(WindmillInputHandler)));
            Make.Set(ui, "bestiaryMenuController", Menu<BestiaryMenuController>(canvas, "BestiaryMenu", typeof(BestiaryMenuInputHandler)));
            Make.Set(ui, "optionMenuController", Menu<OptionMenuController>(canvas, "OptionMenu", typeof(OptionMenuInputHandler)));
            Make.Set(ui, "creditsMenuController", Menu<CreditsMenuController>(canvas, "CreditsMenu"));
            Make.Set(ui, "tutorialMenuController", Menu<TutorialMenuController>(canvas, "TutorialMenu", typeof(TutorialMenuInputHandler)));
            Make.Set(ui, "confirmDialogController", Menu<ConfirmDialogController>(canvas, "ConfirmDialog", typeof(ConfirmDialogInputHandler)));
            Make.Set(ui, "okDialogController", Menu<OKDialogController>(canvas, "OKDialog"));
            Make.Set(ui, "saveUIDisplay", Menu<SaveUIDisplay>(canvas, "SaveUIDisplay"));
        }
    }
}
