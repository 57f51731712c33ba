namespace Utilities
{
    /// <summary>
    /// Base CharacterState variable
    /// </summary>
    public enum CharacterState
    {
        /// <summary>
        /// Idle is 0, so it is the default for an unset field.
        /// </summary>
        Idle = 0, Move, Dead, Ressurrect
    }
}
