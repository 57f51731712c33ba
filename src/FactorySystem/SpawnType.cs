/*
 * Three spawn tiers: Normal at 0, MiniBoss at 1 and Boss at 2.
 */
namespace FactorySystem
{
    public enum SpawnType
    {
        Normal,
        MiniBoss,
        Boss
    }
}
