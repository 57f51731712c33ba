/*
 * Contract for a game state: Initialize on entry, Teardown on leaving.
 */
namespace GameStateSystem
{
    public interface IGameState
    {
        void Initialize(GameStateController gameStateController);
        void Teardown();
    }
}
