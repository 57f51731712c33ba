/*
 * Interactable structure kinds: Heal, Exp and StatBuff, valued 0 to 2.
 */
namespace FactorySystem
{
    public enum InteractStructureType
    {
        Heal,
        Exp,
        StatBuff
    }
}
