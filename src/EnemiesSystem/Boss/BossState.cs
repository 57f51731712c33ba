/*
 * Boss states, from Idle at 0 to Dead at 4; the trailing comma adds no member.
 */
namespace EnemiesSystem.Boss
{
    public enum BossState
    {
        Idle,
        Alert,
        Attack,
        Move,
        Dead,
    }
}
