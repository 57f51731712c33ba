/*
 * Five MassOfMadness attack kinds, from SlashDash at 0 to TentacleTrap at 4.
 */
namespace EnemiesSystem.Boss.MassOfMadness
{
  public enum MassOfMadnessAttackEnum
  {
    SlashDash,
    StickyFloor,
    TentaclePillar,
    ChaosGround,
    TentacleTrap
  }
}
