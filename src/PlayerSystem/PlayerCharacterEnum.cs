namespace PlayerSystem
{
    /// <summary>
    /// Reordering the list breaks the index match with the card data.
    /// </summary>
    public enum PlayerCharacterEnum
    {
        // the value and index based on "cardData" scriptable object list order
        Adventurer = 0, Hunter, Knight, Mage, Sage
    }
}
