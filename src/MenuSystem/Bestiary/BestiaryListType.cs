/*
 * Bestiary list categories; Main = 0 is the default value.
 */
namespace MenuSystem.Bestiary
{
    public enum BestiaryListType
    {
        Main = 0, PlayerCharacter, Enemies, Map, Building
    }
}
