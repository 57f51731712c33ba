/*
 * Top-level game phases: menus, gameplay and game over, with MenuState = 0.
 */
namespace Utilities
{
    public enum GameState
    {
        MenuState = 0, GameplayState, GameOverState
    }
}
