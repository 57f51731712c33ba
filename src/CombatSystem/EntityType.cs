/*
 * Tells player entities from enemy entities; Player is 0 and Enemy is 1.
 */
namespace CombatSystem
{
    public enum EntityType
    {
        Player,
        Enemy
    }
}
