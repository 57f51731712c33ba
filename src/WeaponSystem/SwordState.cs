namespace WeaponSystem
{
    /// <summary>
    /// The states run in a loop: Prepare, Ready, InUse, Back, then Prepare again; only InUse deals
    /// damage.
    /// </summary>
    public enum SwordState
    {
        /// <summary>
        /// When in this state Sword will stay at initial with slightly move up and forward
        /// no damage can be dealt
        /// </summary>
        Prepare = 0, 
        /// <summary>
        /// After in this state Sword will stay in another position to wait to Attack
        /// no damage can be dealt
        /// </summary>
        Ready, 
        /// <summary>
        /// When in this state Sword will begin increasing curve to attack until the end of curve. after that change state to "Back"
        /// can deal damage
        /// </summary>
        InUse, 
        /// <summary>
        /// In this state Sword will come back to original position but outer ring in the ground circle and then change state to "Prepare"
        /// no damage can be dealt
        /// </summary>
        Back
    }
}
