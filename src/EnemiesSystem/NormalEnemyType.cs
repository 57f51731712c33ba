/*
 * Seven normal enemy kinds, kept apart from the larger EnemyEntityEnum list.
 */
namespace EnemiesSystem
{
  public enum NormalEnemyType
  {
    Rat,
    Chicken,
    ChickenBoss,
    Anthropomorph,
    GraveDigger,
    Skeleton,
    Skull
  }
}
