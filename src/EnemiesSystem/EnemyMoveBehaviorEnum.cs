/*
 * Two enemy movement modes: Normal at 0 and Running at 1.
 */
namespace EnemiesSystem
{
    public enum EnemyMoveBehaviorEnum
    {
        Normal,
        Running
    }
}
