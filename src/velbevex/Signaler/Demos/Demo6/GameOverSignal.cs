/*
 * Game-over states (Start, Won, Lost) and the signal that carries one of them.
 */
namespace velbevex.Signaler.Demos.Demo6
{
    public enum GameOverState
    {
        Start,
        Won,
        Lost
    }

    public struct GameOverSignal
    {
        public GameOverState state;
    }
}
