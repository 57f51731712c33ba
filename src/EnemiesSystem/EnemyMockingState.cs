/*
 * Three enemy states, Idle, Move and Dead, valued 0 to 2.
 */
namespace EnemiesSystem
{
    public enum EnemyMockingState
    {
        Idle,
        Move,
        Dead,
    }
}
