/*
 * Four TheQueen attack kinds, from AcidSplash at 0 to ShockWave at 3.
 */
namespace EnemiesSystem.Boss.TheQueen
{
  public enum TheQueenAttackEnum
    {
        AcidSplash,
        BombSpawn,
        AcidErupt,
        ShockWave
    }
}
