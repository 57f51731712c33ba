/*
 * Contract for player skills: take new attributes, execute and reset state.
 */
namespace SkillSystem
{
    public interface IPlayerSkill
    {
        void UpdateSkillAttribute(SkillAttribute skillAttribute);
        void ExecuteSkill();
        void ResetVariable();
    }
}
