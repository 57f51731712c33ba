/*
 * Callback contract handed to IMoveBehavior.SetupClass, with one method for a move timeout and one
 * for reaching the target.
 */
namespace CombatSystem
{
  public interface IMoveController
  {
    void MoveTimeOut();

    void ApproachedTarget();
  }
}
