/*
 * Eight Revenger animation identifiers, from Idle at 0 to Dead at 7.
 */
namespace EnemiesSystem.Boss.Revenger
{
  public enum RevengerAnimationEnum
  {
    Idle,
    Move,
    PrepareCharge,
    Charge,
    Recovery,
    ThrowAxe,
    GroundSlam,
    Dead
  }
}
