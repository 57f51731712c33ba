/*
 * Fifteen MassOfMadness animation identifiers valued by declaration order, so GroundChaosAppear is
 * 13 while GroundChaosHit and GroundChaosMistOn are 3 and 4.
 */
namespace EnemiesSystem.Boss.MassOfMadness
{
    public enum MassOfMadnessAnimationEnum
    {
        Idle,
        Walk,
        Dead,
        GroundChaosHit,
        GroundChaosMistOn,
        SlashBiteIdle,
        SlashBiteRun,
        SlashRunLoop,
        SlashRunStart,
        SlashStart,
        StickyFloor,
        TentacleControlling,
        TentacleSpawn,
        GroundChaosAppear,
        TentacleSpawnRevert
    }
}
