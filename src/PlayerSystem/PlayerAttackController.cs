/*
 * Stores the attack range and the angle reference object in ConstantData during Setup. After that
 * it asks PlayerDataManager to try a skill attack every frame, but only while a player exists and
 * the gameplay HUD is showing.
 */
using CombatSystem;
using MenuSystem;
using UnityEngine;
using Utilities;

namespace PlayerSystem
{
    public class PlayerAttackController : MonoBehaviour
    {
        [SerializeField] private float maxDistanceAttack;
        [SerializeField] private GameObject angleRefGameObject;

        public void Setup()
        {
            ConstantData.visionRadius = maxDistanceAttack;
            ConstantData.playerAngleRefGameObject = angleRefGameObject;
            // When the skill at index 4 has a nonzero owned level, Setup also tries one attack
            // right away.
            if (ConstantData.OwnSkillLevels[4] != 0)
                PlayerDataManager.Instance.TrySkillAttack();
        }

        private void Update()
        {
            if (!CombatHelper.GetIsHavePlayer())
                return;
            if (UIController.instance.GetCurrentUIType() != UIType.GameplayHUD)
                return;
            PlayerDataManager.Instance.TrySkillAttack();
        }
    }
}
