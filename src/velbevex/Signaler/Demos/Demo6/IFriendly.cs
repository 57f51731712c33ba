namespace velbevex.Signaler.Demos.Demo6
{
    /// <summary>
    /// Something on the player's side that an asteroid can hit, such as the ship.
    /// </summary>
    public interface IFriendly
    {
    }
}
