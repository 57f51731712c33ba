namespace Signal
{
    /// <summary>
    /// Sent once the player's death sequence has played, to move the game to its game-over state.
    /// Carries no data.
    /// </summary>
    public struct GoToGameOver
    {
    }
}
