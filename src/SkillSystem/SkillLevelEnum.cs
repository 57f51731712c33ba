/*
 * Skill levels, numbered upward from NotLearned = 0; member order fixes each number.
 */
namespace SkillSystem
{
    public enum SkillLevelEnum
    {
        NotLearned = 0, Beginner, Intermediate, Expert, Master, Legendary, UltimatePath, Ultimate_A, Ultimate_B
    }
}
