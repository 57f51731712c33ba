/*
 * Contract that gives an attack a 2D center position and a call to set the next attack.
 */
using UnityEngine;

namespace EnemiesSystem.Boss
{
  public interface IAttackController
    {
        Vector2 GetCenterPosition();

        void SetNextAttack();
    }
}
