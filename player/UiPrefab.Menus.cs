using System;
using System.Linq;
using MenuSystem;
using MenuSystem.Bestiary;
using MenuSystem.Bestiary.Tutorial_Bestiary;
using MenuSystem.BuildingHub;
using MenuSystem.BuildingHub.Blacksmith;
using MenuSystem.BuildingHub.Market;
using MenuSystem.BuildingHub.Tavern;
using MenuSystem.BuildingHub.Temple;
using MenuSystem.BuildingHub.TownHall;
using MenuSystem.CharacterSelectionMenu;
using MenuSystem.ConfirmDialogSystem;
using MenuSystem.CreditsMenu;
using MenuSystem.MainMenu;
using MenuSystem.OptionMenu;
using MenuSystem.StageSelectionMenu;
using MenuSystem.WeaponSelectionMenu;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    internal static partial class UiPrefab
    {
        static partial void MenuScreens(GameObject canvas, UIController ui)
        {
            SelectionMenus((MainMenuController)Get(ui, "mainMenuController"));

            Make.Set(ui, "buildingHubController", Page<BuildingHubController>(canvas, "BuildingHub", typeof(BuildingHubInputHandler), (c, root) =>
            {
                Part(c, root, "moon", typeof(Image));
                foreach (string r in new[] { "wood", "iron", "gold" })
                {
                    Text(root, r + "Label", char.ToUpper(r[0]) + r.Substring(1));
                    Part(c, root, r + "Display");
                }
                // In the order the buildings' menus count them (ConstantData.currentBuildingIndex).
                Make.Set(c, "buildingButton", new[] { BuildingTypeEnum.TownHall, BuildingTypeEnum.Tavern, BuildingTypeEnum.Windmill,
                    BuildingTypeEnum.Marketplace, BuildingTypeEnum.Temple, BuildingTypeEnum.Blacksmith }.Select(b => BuildingButton(root, b)).ToArray());
            }));
            Make.Set(ui, "townHallController", Building<TownHallController>(canvas, "TownHallMenu", typeof(TownHallInputHandler), (c, shop) =>
            {
                Part(c, shop, "progressionRootTransform");
                Part(c, shop, "nodeRootTransform");
                Make.Set(c, "progressionDisplayPrefab", ProgressionRow());
                Make.Set(c, "nodePrefab", Entry<NodeController>("Node", null, typeof(Image)));
                Part(c, shop, "upgradeNameText");
                Part(c, shop, "upgradeDescriptionText");
                Part(c, Part(c, shop, "upgradePriceRoot"), "upgradePriceText");
                Label(Part(c, shop, "refundButton", typeof(Image)), "Refund all");
            }));
            Make.Set(ui, "blacksmithController", Building<BlacksmithController>(canvas, "BlacksmithMenu", typeof(BlacksmithInputHandler), (c, shop) =>
            {
                Part(c, shop, "weaponRootTransform");
                Make.Set(c, "weaponPrefab", ShopEntry<BlacksmithWeaponController>("Weapon"));
            }));
            Make.Set(ui, "marketplaceController", Building<MarketplaceController>(canvas, "MarketplaceMenu", typeof(MarketplaceInputHandler), (c, shop) =>
            {
                GameObject list = Part(c, Part(c, shop, "listButtonViewport"), "listButtonParent", typeof(VerticalLayoutGroup));
                Make.Set(c, "shopItemRootTransform", list.transform);
                Make.Set(c, "layoutGroup", list.GetComponent<VerticalLayoutGroup>());
                Make.Set(c, "shopItemPrefabs", ShopEntry<MarketItemController>("MarketItem"));
            }));
            Make.Set(ui, "templeController", Building<TempleController>(canvas, "TempleMenu", typeof(TempleInputHandler), (c, shop) =>
            {
                Part(c, shop, "corruptionDisplayRootTransform");
                Make.Set(c, "corruptionDisplayPrefabs", CorruptionRow());
                Text(shop, "RewardLabel", "Reward");
                Part(c, shop, "corruptionRewardDisplay");
                Part(c, shop, "corruptionRewardBarDisplay");
            }));
            Make.Set(ui, "tavernController", Building<TavernController>(canvas, "TavernMenu", typeof(TavernInputHandler), (c, shop) =>
            {
                Part(c, shop, "characterRootTransform");
                Make.Set(c, "characterPrefab", ShopEntry<TavernCharacterController>("Character"));
                GameObject panel = Part(c, shop.transform.parent.gameObject, "unlockPanelController");
                var unlock = panel.GetComponent<UnlockPanelController>();
                GameObject main = Part(unlock, Part(unlock, panel, "rootObject"), "mainCanvasGroup");
                Part(unlock, main, "showImage");
                Part(unlock, main, "titleText");
                Text(Part(unlock, main, "indicator"), "UnlockedText", "Unlocked!");
                Label(Part(unlock, main, "button", typeof(Image)), "OK");
            }));
            Make.Set(ui, "windmillController", Building<WindmillController>(canvas, "WindmillMenu", typeof(WindmillInputHandler), (c, shop) =>
            {
                Make.Set(c, "exchangeRateEachLevel", new[] { 10, 5 });
                Make.Set(c, "fromResource", ResourceTypeEnum.Wood);
                Make.Set(c, "toResource", ResourceTypeEnum.Gold);
                foreach (string f in new[] { "exchangeRateText", "exchangeCostText", "exchangeAmountText" }) Part(c, shop, f);
                Label(Part(c, shop, "exchangeButton", typeof(Image)), "Exchange");
            }));

            Make.Set(ui, "bestiaryMenuController", Page<BestiaryMenuController>(canvas, "BestiaryMenu", typeof(BestiaryMenuInputHandler), (c, root) =>
            {
                Make.Set(c, "layoutGroup", Part(c, Part(c, root, "listButtonViewport"), "listButtonParent", typeof(VerticalLayoutGroup)).GetComponent<VerticalLayoutGroup>());
                Make.Set(c, "listButtonPrefabs", ListEntry("BestiaryEntry"));
                GameObject display = Make.Obj("BestiaryAnimationDisplay", (Transform)null, true, true);
                Make.Child<Animator>(display, "EnemyAnimation");
                Make.Set(c, "bestiaryAnimationDisplay", display);
                Text(Part(c, root, "unlockText"), "UnlockLabel", "Defeat this enemy to unlock its entry.");
                GameObject enemy = Part(c, root, "enemyDisplayRoot");
                foreach (string f in new[] { "Name", "Health", "Attack", "LocationFound", "Description" }) Part(c, enemy, "enemy" + f + "TextDisplay");
                Make.Set(c, "enemyDataContainer", GameData.Bestiary());
            }));
            Make.Set(ui, "optionMenuController", Page<OptionMenuController>(canvas, "OptionMenu", typeof(OptionMenuInputHandler), (c, root) =>
            {
                Setting(c, root, "windowsModeRootObject", "Window mode", "windowsMode", "windowsModeDisplaySelectable");
                Setting(c, root, "resolutionRootObject", "Resolution", "resolutionMode", "resolutionsModeDisplaySelectable");
                foreach (var (slider, title) in new[] { ("bgm", "BGM volume"), ("sfx", "SFX volume") })
                {
                    GameObject go = Part(c, root, slider + "Slider");
                    go.GetComponent<Slider>().maxValue = 10f;
                    Text(go, slider + "Title", title);
                    Colors(Make.Add<OptionsElement>(go, ("targetText", Part(c, go, slider + "Display").GetComponent<Text>())));
                }
                foreach (var (field, label) in new[] { ("resetAllDataButton", "Reset all data"), ("saveSettingButton", "Save"), ("creditsButton", "Credits"), ("backToMainMenuButton", "Back") })
                    Colors(Make.Add<OptionsElement>(Part(c, root, field, typeof(Image)), ("targetText", Label(Get(c, field), label))));
                Make.Set(c, "backToMainMenuButtonText", ((Button)Get(c, "backToMainMenuButton")).GetComponentInChildren<Text>());
            }));
            Make.Set(ui, "creditsMenuController", Page<CreditsMenuController>(canvas, "CreditsMenu", null, (c, root) =>
                Make.Set(c, "creditsTextAsset", new TextAsset(GameData.CreditsText))));
            Make.Set(ui, "tutorialMenuController", Page<TutorialMenuController>(canvas, "TutorialMenu", typeof(TutorialMenuInputHandler), (c, root) =>
            {
                Part(c, Part(c, root, "listButtonViewport"), "listButtonParent", typeof(VerticalLayoutGroup));
                Make.Set(c, "listButtonPrefabs", ListEntry("TutorialEntry"));
                Make.Set(c, "tutorialScriptableObjects", GameData.MenuTutorials());
            }));
            Make.Set(ui, "confirmDialogController", Page<ConfirmDialogController>(canvas, "ConfirmDialog", typeof(ConfirmDialogInputHandler), (c, root) =>
            {
                Make.Set(c, "canvasGroup", Make.Add<CanvasGroup>(root));
                Part(c, root, "displayText");
                Make.Set(c, "confirmButton", Button<CustomizableButton>(root, "confirmButton", "Confirm").GetComponent<UnityEngine.UI.Button>());
                Make.Set(c, "cancelButton", Button<CustomizableButton>(root, "cancelButton", "Cancel").GetComponent<UnityEngine.UI.Button>());
            }));
            Make.Set(ui, "okDialogController", Page<OKDialogController>(canvas, "OKDialog", null, (c, root) =>
            {
                Text(root, "OKText", "Done.");
                Make.Set(c, "confirmButton", Button<CustomizableButton>(root, "okButton", "OK").GetComponent<UnityEngine.UI.Button>());
            }));
            var save = Menu<SaveUIDisplay>(canvas, "SaveUIDisplay");
            Text((GameObject)Get(save, "saveImage"), "SavingText", "Saving...");
            Make.Set(ui, "saveUIDisplay", save);
        }

        /// <summary>
        /// Character, weapon and stage selection: beside the main menu on the panel it slides away (its root, which
        /// character selection slides back), one over the other, each faded by its own CanvasGroup.
        /// </summary>
        private static void SelectionMenus(MainMenuController mainMenu)
        {
            var panel = (GameObject)Get(mainMenu, "rootObject");
            GameObject button = Entry<SelectionButton>("SelectionButton", (b, go) =>
                Text(Part(b, go, "questionMark"), "QuestionMarkText", "???").transform.parent.gameObject.SetActive(false), typeof(Image), typeof(UnityEngine.UI.Button));
            var character = Selection<CharacterSelectionMenuController>(panel, "CharacterSelectionMenu", typeof(CharacterSelectionInputHandler), button, 5, ("rootObject", panel));
            character.transform.localPosition = new Vector3(-3737f, 0f, 0f);
            Make.Add<Animator>(((Image)Get(character, "currentCharacterImageDisplay")).gameObject);
            var weapon = Selection<WeaponSelectionMenuController>(panel, "WeaponSelectionMenu", typeof(WeaponSelectionInputHandler), button, 5, ("characterSelectionMenuController", character));
            weapon.transform.localPosition = new Vector3(-3737f, -1016f, 0f);
            var stage = Selection<StageSelectionMenuController>(panel, "StageSelectionMenu", typeof(StageSelectionInputHandler), button, 3, ("weaponSelectionMenuController", weapon));
            stage.transform.localPosition = new Vector3(-3737f, -1016f, 0f);
            Make.Set(mainMenu, "characterSelectionMenuController", character);
            Make.Set(character, "weaponSelectionMenuController", weapon);
            Make.Set(weapon, "stageSelectionMenuController", stage);
        }

        private static T Selection<T>(GameObject parent, string name, Type inputHandler, GameObject button, int columns, params (string field, object value)[] fields)
            where T : MonoBehaviour
        {
            GameObject go = Make.Obj(name, parent, true, true);
            go.AddComponent(inputHandler);
            Make.Add<CanvasGroup>(go);
            var grid = Make.Child<GridLayoutGroup>(go, "Buttons");
            grid.constraintCount = columns;
            T controller = Make.Add<T>(go, fields);
            Make.Set(controller, "buttonLayoutRoot", grid.transform);
            Make.Set(controller, "buttonPrefab", button);
            Host.FillPlaceholders(controller, go.transform, 3);
            return controller;
        }

        /// <summary>Like Menu, with the screen's own widgets built (by widgets) before the placeholders fill the rest.</summary>
        private static T Page<T>(GameObject canvas, string name, Type inputHandler, Action<T, GameObject> widgets) where T : MonoBehaviour
        {
            GameObject go = Make.Obj(name, canvas, true, true);
            if (inputHandler != null) go.AddComponent(inputHandler);
            GameObject root = Make.Obj("Root", go, false, true);
            if (!name.EndsWith("Dialog")) Backdrop(root);
            T controller = Make.Add<T>(go, ("rootObject", root));
            widgets(controller, root);
            Colors(controller);
            Host.FillPlaceholders(controller, root.transform, 3);
            return controller;
        }

        /// <summary>A full-screen opaque background: the page covers the screens under it.</summary>
        private static void Backdrop(GameObject root)
        {
            var image = Make.Child<Image>(root, "Backdrop");
            image.color = Color.black;
            ((RectTransform)image.transform).anchorMin = Vector2.zero;
            ((RectTransform)image.transform).anchorMax = Vector2.one;
        }

        /// <summary>
        /// A building's menu: its name bar, owned resources, shop and upgrade tabs (the upgrade tab with level, effects,
        /// cost and build button), the arrows to the neighbouring buildings, and the shop's own widgets (by shop).
        /// </summary>
        private static T Building<T>(GameObject canvas, string name, Type inputHandler, Action<T, GameObject> shop) where T : MonoBehaviour =>
            Page<T>(canvas, name, inputHandler, (c, root) =>
            {
                Part(c, Part(c, root, "buildingNameBar"), "buildingNameText");
                foreach (string r in new[] { "Wood", "Iron", "Gold" })
                {
                    Text(root, r + "Label", r);
                    Part(c, root, "owned" + r);
                }
                Label(Part(c, root, "prevBuilding", typeof(UnityEngine.UI.Button)), "<");
                Label(Part(c, root, "nextBuilding", typeof(UnityEngine.UI.Button)), ">");
                Label(Part(c, root, "shopTabButton", typeof(Image)), "Shop");
                Label(Part(c, root, "upgradeTabButton", typeof(Image)), "Upgrade");
                Part(c, root, "leftProps", typeof(Image));
                Part(c, root, "rightProps", typeof(Image));
                GameObject upgrade = Part(c, root, "upgradePanel", typeof(CanvasGroup));
                Part(c, upgrade, "levelText");
                Part(c, upgrade, "currentEffectText");
                Part(c, Make.Obj("NextLevel", upgrade, true, true), "nextLevelEffect");
                GameObject cost = Part(c, upgrade, "resourceRootObject");
                Text(cost, "CostLabel", "Cost (wood, iron, gold)");
                foreach (string r in new[] { "Wood", "Iron", "Gold" }) Part(c, cost, "required" + r);
                GameObject build = Part(c, upgrade, "buildButton", typeof(Image));
                Make.Child<Image>(build, "BuildFrame");
                Make.Child<Image>(build, "BuildIcon");
                Label(build, "Build");
                GameObject shopPanel = Part(c, root, "shopPanel", typeof(CanvasGroup));
                if (HasField(c, "ownedGoldInShop")) Part(c, shopPanel, "ownedGoldInShop");
                shop(c, shopPanel);
            });

        /// <summary>A hub building: the building and its shadow, a sign (child 2) with name and level, frame and highlight.</summary>
        private static BuildingSelectable BuildingButton(GameObject parent, BuildingTypeEnum type)
        {
            GameObject go = Make.Obj(type.ToString(), parent, true, true);
            Make.Add<UnityEngine.UI.Button>(go);
            Make.Child<Image>(go, "Shadow");
            Image building = Make.Child<Image>(go, "Building");
            GameObject sign = Make.Obj("Sign", go, true, true);
            Make.Add<CanvasGroup>(sign);
            Make.Child<Text>(sign, "Name");
            Make.Child<Text>(sign, "Level");
            Make.Child<Image>(sign, "Board");
            Make.Child<Image>(go, "Frame");
            Make.Child<Image>(go, "Highlight");
            var button = Make.Add<BuildingSelectable>(go, ("buildingType", type), ("targetSprite", building));
            Host.FillPlaceholders(button, go.transform, 3);
            return button;
        }

        /// <summary>A prefab: a root object holding the components and T, its widgets (by widgets, the rest as placeholders).</summary>
        private static GameObject Entry<T>(string name, Action<T, GameObject> widgets, params Type[] components) where T : MonoBehaviour
        {
            GameObject go = Make.Obj(name, (Transform)null, true, true);
            foreach (Type t in components) go.AddComponent(t);
            T entry = Make.Add<T>(go);
            widgets?.Invoke(entry, go);
            Colors(entry);
            Host.FillPlaceholders(entry, go.transform, 3);
            return go;
        }

        /// <summary>A shop entry (marketplace bonus, blacksmith weapon, tavern character): icon, name, description, price and tags.</summary>
        private static GameObject ShopEntry<T>(string name) where T : MonoBehaviour
        {
            GameObject go = Make.Obj(name, (Transform)null, true, true);
            Make.Add<UnityEngine.UI.Button>(go);
            T entry = Make.Add<T>(go, ("mainButtonAppearance", Make.Add<CanvasGroup>(go)));
            Part(entry, go, "mainButtonImage", typeof(CanvasGroup));
            Part(entry, Make.Obj("IconHolder", Make.Obj("IconFrame", go, true, true), true, true), "itemIcon");
            Part(entry, go, "itemName");
            Part(entry, go, "itemDescription");
            Part(entry, Part(entry, go, "priceRoot"), "itemPrice");
            Text(Part(entry, go, "soldOutTag"), "SoldOutText", "SOLD OUT");
            if (HasField(entry, "lockedIcon")) Text(Part(entry, go, "lockedIcon"), "LockedText", "LOCKED");
            if (HasField(entry, "newTag")) Text(Part(entry, go, "newTag"), "NewText", "NEW");
            Colors(entry);
            Host.FillPlaceholders(entry, go.transform, 3);
            return go;
        }

        /// <summary>A town hall row: one node per upgrade tier (a prefab of its own) on a progression line.</summary>
        private static GameObject ProgressionRow()
        {
            GameObject node = Entry<ProgressionNodeController>("ProgressionNode", null);
            GameObject row = Make.Obj("ProgressionRow", (Transform)null, true, true);
            var progression = Make.Add<ProgressionDisplayController>(row, ("upgradeProgressionNode", node));
            Part(progression, row, "selectedObject", typeof(Image));
            Host.FillPlaceholders(progression, row.transform, 3);
            return row;
        }

        /// <summary>A temple row: the corruption's description and level, with its decrease and increase buttons.</summary>
        private static GameObject CorruptionRow()
        {
            GameObject row = Make.Obj("CorruptionRow", (Transform)null, true, true);
            var adjuster = Make.Add<CorruptionAdjusterController>(row);
            Part(adjuster, row, "corruptionDescription");
            GameObject input = Part(adjuster, row, "inputCanvasGroup");
            Label(Part(adjuster, input, "decreaseButton", typeof(Image)), "-");
            Part(adjuster, input, "corruptionValue");
            Label(Part(adjuster, input, "increaseButton", typeof(Image)), "+");
            Colors(adjuster);
            Host.FillPlaceholders(adjuster, row.transform, 3);
            return row;
        }

        /// <summary>A bestiary or tutorial list entry: label, image and a hidden locked mark.</summary>
        private static GameObject ListEntry(string name)
        {
            GameObject go = Make.Obj(name, (Transform)null, true, true);
            var entry = Make.Add<BestiaryButton>(go, ("canvasGroup", Make.Add<CanvasGroup>(go)));
            Part(entry, go, "buttonLabel");
            Text(Part(entry, go, "lockedObject"), "LockedText", "???").transform.parent.gameObject.SetActive(false);
            var button = Make.Add<CustomizableButton>(go, ("targetSprite", Part(entry, go, "buttonImage").GetComponent<Image>()));
            Host.FillPlaceholders(button, go.transform, 3);
            return go;
        }

        /// <summary>An options row: title, a left and a right button (with Animator) around the value, selectable as one.</summary>
        private static void Setting(OptionMenuController c, GameObject root, string rowField, string title, string prefix, string selectableField)
        {
            GameObject row = Part(c, root, rowField);
            Text(row, rowField + "Title", title);
            Label(Part(c, row, prefix + "Left", typeof(Image), typeof(Animator)), "<");
            Text value = Part(c, row, prefix + "Display").GetComponent<Text>();
            Label(Part(c, row, prefix + "Right", typeof(Image), typeof(Animator)), ">");
            Make.Set(c, selectableField, Colors(Make.Add<OptionsElement>(row, ("targetText", value))));
        }

        /// <summary>
        /// A UI object under parent named after target's field, holding the given components and the field's own
        /// type, set as that field.
        /// </summary>
        private static GameObject Part(object target, GameObject parent, string field, params Type[] components)
        {
            GameObject go = Make.Obj(field, parent, true, true);
            Type type = FieldType(target, field);
            foreach (Type t in components.Append(type).Where(t => typeof(Component).IsAssignableFrom(t)))
                if (go.GetComponent(t) == null) go.AddComponent(t);
            Make.Set(target, field, type == typeof(GameObject) ? (object)go : go.GetComponent(type));
            return go;
        }

        /// <summary>Gives target's colour fields their plainest values: white, and grey for the "un-" or "not" state.</summary>
        private static T Colors<T>(T target)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(Color)))
                    f.SetValue(target, f.Name.IndexOf("un", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.Contains("not") ? Color.gray : Color.white);
            return target;
        }

        /// <summary>A button's label (a child Text).</summary>
        private static Text Label(object button, string text) =>
            Text(button is Component c ? c.gameObject : (GameObject)button, ((UnityEngine.Object)button).name + "Label", text);

        private static Type FieldType(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f.FieldType;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
