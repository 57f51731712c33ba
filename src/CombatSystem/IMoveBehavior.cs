/*
 * Movement strategy contract: wired to an IMoveController and a NavMeshAgent, configured from a
 * MoveAttribute, then executed or stopped.
 */
using UnityEngine.AI;

namespace CombatSystem
{
  public interface IMoveBehavior
  {
    void SetupClass(IMoveController moveController, NavMeshAgent navMeshAgent);
    void SetupParameter(MoveAttribute approachMove);
    void UpdateCurrentMoveSpeed(float moveSpeed);
    void ExecuteMove();
    void StopExecuteMove();
  }
}
