/*
 * Ends a run by marking the game-over state, removing the gameplay HUD, adding the run's wood,
 * iron and gold into the stored totals, clearing both temporary bonus arrays and flagging the shop
 * for a refresh. Teardown does nothing, so leaving this state relies on the next state's
 * Initialize.
 */
using DataManagerSystem;
using UnityEngine;
using Utilities;

namespace GameStateSystem
{
    public class GameOverStateController : MonoBehaviour, IGameState
    {
        private GameStateController _gameStateController;
        
        public void Initialize(GameStateController gameStateController)
        {
            ConstantData.currentGameState = GameState.GameOverState;
            
            _gameStateController = gameStateController;
            
            MenuSystem.UIController.instance.TeardownSpecificMenu(MenuSystem.UIType.GameplayHUD);

            ConstantData.ResourceAmountWood += ConstantData.ResourceInGameWood;
            ConstantData.ResourceAmountIron += ConstantData.ResourceInGameIron;
            ConstantData.ResourceAmountGold += ConstantData.ResourceInGameGold;
            System.Array.Clear(ConstantData.TemporaryBonusLevel, 0, ConstantData.TemporaryBonusLevel.Length);
            System.Array.Clear(ConstantData.CurrentRandomTemporaryBonus, 0, ConstantData.CurrentRandomTemporaryBonus.Length);

            ConstantData.isRequireRefreshShop = true;

            // Saving comes last so the added resources and the cleared bonuses are the values that
            // get saved.
            SaveSystem.SaveController.Instance.Save();
        }

        public void Teardown()
        {
        }
    }
}
