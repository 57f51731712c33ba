/*
 * Contract for objects that a factory configures with an EnemyEntityEnum value.
 */
using ItemSystem;

namespace EnemiesSystem
{
  public interface IFactorySetup
  {
    void FactorySetup(EnemyEntityEnum enemyEntityEnum);
  }
}
