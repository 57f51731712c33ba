using System;
using ChestSystem;
using ItemSystem;
using MenuSystem;
using MenuSystem.Bestiary;
using MenuSystem.Bestiary.Tutorial_Bestiary;
using MenuSystem.BuildingHub;
using MenuSystem.CharacterSelectionMenu;
using MenuSystem.ConfirmDialogSystem;
using MenuSystem.CreditsMenu;
using MenuSystem.GameplayMenu;
using MenuSystem.MainMenu;
using MenuSystem.OptionMenu;
using MenuSystem.PauseSystem;
using MenuSystem.PrepareScreen;
using MenuSystem.StageSelectionMenu;
using MenuSystem.SummaryScreen;
using MenuSystem.WeaponSelectionMenu;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The UI prefab that GameStateController instantiates: UIController with every menu controller, each with
    /// its input handler and widgets. Widgets the code only shows are blank placeholders named after their field;
    /// widgets with game behaviour (selectable buttons, list entries) are built here.
    /// </summary>
    internal static partial class UiPrefab
    {
        public static GameObject Build()
        {
            GameObject canvas = Make.Obj("UIController", (Transform)null, true, true);

            var ui = Make.Add<UIController>(canvas, ("mainMenuController", MainMenu(canvas)));
            // The run's screens first: the pages and dialogs a pause menu opens draw over them.
            GameplayScreens(canvas, ui);
            MenuScreens(canvas, ui);
            Host.FillPlaceholders(ui, canvas.transform, 3);
            return canvas;
        }

        /// <summary>The menu screens: selection menus, town buildings, bestiary, options, tutorial, credits, dialogs.</summary>
        static partial void MenuScreens(GameObject canvas, UIController ui);

        /// <summary>The screens of a run: prepare, HUD, level-up pick, chest, pause, summary.</summary>
        static partial void GameplayScreens(GameObject canvas, UIController ui);

        /// <summary>
        /// A menu: an object holding the controller (and its input handler), an inactive root object the
        /// controller shows and hides, and placeholders under that root for the widgets not built yet.
        /// </summary>
        private static T Menu<T>(GameObject canvas, string name, Type inputHandler = null, params (string field, object value)[] fields)
            where T : MonoBehaviour
        {
            GameObject go = Make.Obj(name, canvas, true, true);
            if (inputHandler != null) go.AddComponent(inputHandler);
            T controller = Make.Add<T>(go, fields);
            Transform root = go.transform;
            if (HasField(controller, "rootObject"))
            {
                var rootObject = (GameObject)Get(controller, "rootObject");
                if (rootObject == null)
                {
                    rootObject = Make.Obj("Root", go, false, true);
                    Make.Set(controller, "rootObject", rootObject);
                }
                root = rootObject.transform;
            }
            Host.FillPlaceholders(controller, root, 3);
            return controller;
        }

        /// <summary>A button with a label and a selectable component of type T (its own widgets as placeholders).</summary>
        private static T Button<T>(GameObject parent, string name, string label) where T : MonoBehaviour
        {
            GameObject go = Make.Obj(name, parent, true, true);
            Make.Add<Image>(go);
            Make.Add<UnityEngine.UI.Button>(go);
            Make.Child<Text>(go, name + "Label").text = label;
            T selectable = Make.Add<T>(go);
            Host.FillPlaceholders(selectable, go.transform, 3);
            return selectable;
        }

        private static MainMenuController MainMenu(GameObject canvas)
        {
            GameObject go = Make.Obj("MainMenu", canvas, true, true);
            GameObject root = Make.Obj("Root", go, false, true);
            GameObject logo = Make.Obj("MainLogo", root, true, true);
            Make.Child<Text>(logo, "Title").text = "Main Menu";
            GameObject buttons = Make.Obj("Buttons", root, true, true);
            var group = Make.Add<CanvasGroup>(buttons);
            GameObject xboxPanel = Make.Obj("XboxNamePanel", root, true, true);
            Make.Add<MainMenuInputHandler>(go);
            var controller = Make.Add<MainMenuController>(go,
                ("rootObject", root),
                ("mainLogo", logo),
                ("mainMenuCanvasGroup", group),
                ("startScreenText", Text(root, "StartScreenText", "Press any key")),
                ("xboxName", Text(xboxPanel, "XboxName", "")),
                ("goToGamePlayButton", Button<MainMenuButton>(buttons, "PlayButton", "Play").GetComponent<UnityEngine.UI.Button>()),
                ("goToBuildingHubButton", Button<MainMenuButton>(buttons, "TownButton", "Town").GetComponent<UnityEngine.UI.Button>()),
                ("goToBestiaryButton", Button<MainMenuButton>(buttons, "BestiaryButton", "Bestiary").GetComponent<UnityEngine.UI.Button>()),
                ("goToOptionButton", Button<MainMenuButton>(buttons, "OptionsButton", "Options").GetComponent<UnityEngine.UI.Button>()),
                ("goToTutorialButton", Button<MainMenuButton>(buttons, "TutorialButton", "Tutorial").GetComponent<UnityEngine.UI.Button>()),
                ("quitButton", Button<MainMenuButton>(buttons, "QuitButton", "Quit").GetComponent<UnityEngine.UI.Button>()),
                ("discordButton", Button<MainMenuButton>(buttons, "DiscordButton", "Discord").GetComponent<UnityEngine.UI.Button>()));
            Host.FillPlaceholders(controller, root.transform, 3);
            return controller;
        }

        private static Text Text(GameObject parent, string name, string text)
        {
            var t = Make.Child<Text>(parent, name);
            t.text = text;
            return t;
        }

        private static bool HasField(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null) return true;
            return false;
        }

        private static object Get(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            return null;
        }
    }
}
