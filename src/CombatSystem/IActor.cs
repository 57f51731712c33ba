/*
 * Contract for anything that takes float damage and reports whether it can be damaged and whether
 * it is a boss.
 */
namespace CombatSystem
{
  public interface IActor
  {
    void ReceiveDamage(float damage);
    bool CanTakeDamage();
    bool IsBoss();
  }
}
