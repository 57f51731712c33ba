namespace GameStateSystem
{
  public interface IGameState
  {
    /// <summary>
    /// Receives its controller as an argument; Teardown takes no arguments.
    /// </summary>
    void Initialize(GameStateController gameStateController);
    void Teardown();
  }
}
