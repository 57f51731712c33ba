/*
 * Nine Lich animation identifiers, with separate start and end values for teleporting.
 */
namespace EnemiesSystem.Boss.Lich
{
    public enum LichAnimationEnum
    {
        Idle,
        Move,
        DelayShotCharge,
        TeleportStart,
        TeleportEnd,
        CurveShotRelease,
        ShotgunCharge,
        Summon,
        Dead
    }
}
