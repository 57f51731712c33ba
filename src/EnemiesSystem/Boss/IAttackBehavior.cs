/*
 * Contract for a boss attack that can be executed, stopped and asked whether it is attacking.
 */
using UnityEngine;

namespace EnemiesSystem.Boss
{
    public interface IAttackBehavior
    {
        void Execute();
        
        void StopExecute();

        bool GetIsAttacking();
    }
}
