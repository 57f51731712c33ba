/*
 * Three enemy health tiers, numbered from Low = 0 up to High = 2.
 */
namespace MenuSystem.Bestiary.Enemy
{
    public enum EnemyHealthType
    {
        Low = 0, Medium, High
    }
}
