/*
 * Four Vampire attack kinds, from SplashBloodBurst at 0 to BloodFrenzy at 3.
 */
namespace EnemiesSystem.Boss.Vampire
{
  public enum VampireAttackEnum
    {
        SplashBloodBurst,
        SwarmingBat,
        BloodLance,
        BloodFrenzy
    }
}
