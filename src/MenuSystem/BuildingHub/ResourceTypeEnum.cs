/*
 * The three resource kinds, numbered Wood = 0, Iron = 1 and Gold = 2.
 */
namespace MenuSystem.BuildingHub
{
    public enum ResourceTypeEnum
    {
        Wood = 0, Iron, Gold
    }
}
