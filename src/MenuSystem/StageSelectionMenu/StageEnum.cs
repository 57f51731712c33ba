/*
 * Three stages, Stage1 = 0 to Stage3 = 2, the same range as Globals.UnlockedStageIndexByDefault.
 */
namespace MenuSystem.StageSelectionMenu
{
    public enum StageEnum
    {
        Stage1 = 0, Stage2, Stage3
    }
}
