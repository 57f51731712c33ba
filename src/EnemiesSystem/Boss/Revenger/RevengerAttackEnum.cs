/*
 * Three Revenger attack kinds, ChargeAttack, ThrowAxe and GroundSlam, valued 0 to 2.
 */
namespace EnemiesSystem.Boss.Revenger
{
  public enum RevengerAttackEnum
    {
        ChargeAttack,
        ThrowAxe,
        GroundSlam
    }
}
