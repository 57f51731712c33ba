/*
 * Two item selection kinds: Stat at 0 and Skill at 1.
 */
namespace ItemSystem
{
    public enum ItemSelectionTypeEnum
    {
        Stat,
        Skill
    }
}
