/*
 * Vampire animation identifiers; most attacks have Start, Loop and End phases, and Frenzy adds
 * FrenzyStakeOff between its start and its loop.
 */
namespace EnemiesSystem.Boss.Vampire
{
    public enum VampireAnimationEnum
    {
        Idle,
        Dead,

        BurstStart,
        BurstLoop,
        BurstEnd,

        FrenzyStart,
        FrenzyStakeOff,
        FrenzyLoop,
        FrenzyEnd,

        LanceStart,
        LanceLoop,
        LanceEnd,

        SummonBatStart,
        SummonBatLoop,
        SummonBatEnd
    }
}
