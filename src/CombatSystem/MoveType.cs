/*
 * Movement kinds used by MoveAttribute: Stand is 0, Toward is 1, Teleport is 2.
 */
namespace CombatSystem
{
    public enum MoveType
    {
        Stand,
        Toward,
        Teleport
    }
}
