/*
 * Two item selection views: ItemList at 0 and SkillDetail at 1.
 */
namespace ItemSystem
{
    public enum ItemSelectionStateEnum
    {
        ItemList,
        SkillDetail
    }
}
