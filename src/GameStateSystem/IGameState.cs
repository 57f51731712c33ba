namespace GameStateSystem
{
    /// <summary>
    /// A state is entered with Initialize and left with Teardown; GameStateController calls
    /// Teardown before the next state's Initialize.
    /// </summary>
    public interface IGameState
    {
        void Initialize(GameStateController gameStateController);
        void Teardown();
    }
}
