/// <summary>
/// Eight tutorial topics, from Default at 0 to Chest at 7.
/// </summary>
public enum TutorialEnum
{
    Default,
    Basic,
    Exp,
    Resource,
    Hp,
    HealthPack,
    Ultimate,
    Chest
}
