/*
 * Six hub building types, numbered from TownHall = 0 through Windmill = 5.
 */
namespace MenuSystem.BuildingHub
{
    public enum BuildingTypeEnum
    {
        TownHall = 0, Blacksmith, Marketplace, Temple, Tavern, Windmill
    }
}
