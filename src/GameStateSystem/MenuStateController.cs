/*
 * Puts the game into the menu state, resets the camera and shows the main menu. The two entry
 * points differ only in the flag passed to SetCurrentMainMenu and in whether the controller
 * reference is stored. Teardown stops the current music and clears the stage-unlocked flag.
 */
using MenuSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Utilities;
using AudioSystem;
using CameraSystem;

namespace GameStateSystem
{
    public class MenuStateController : MonoBehaviour, IGameState
    {
        private GameStateController _gameStateController;

        public void Initialize(GameStateController gameStateController)
        {
            _gameStateController = gameStateController;
            ConstantData.currentGameState = GameState.MenuState;
            CameraController.Instance.ResetCamera();
            UIController.instance.SetCurrentMainMenu(UIType.MainMenu, true);
        }
        
        public void InitializeWithoutSplashScreen()
        {
            ConstantData.currentGameState = GameState.MenuState;
            CameraController.Instance.ResetCamera();
            UIController.instance.SetCurrentMainMenu(UIType.MainMenu, false);
            
        }
        
        public void Teardown()
        {
            AudioController.Instance.StopCurrentBgm();
            ConstantData.IsShowStageUnlocked = false;
        }
    }
}
