/*
 * Nine TheQueen animation identifiers; Idle is declared last, so its value is 8, not 0.
 */
namespace EnemiesSystem.Boss.TheQueen
{
    public enum TheQueenAnimationEnum
    {
        DigUp,
        AcidErupt,
        AcidEruptEnd,
        ShockwaveStart,
        ShockwaveEnd,
        SpawnEgg,
        AcidSpray,
        Death,
        Idle,
    }
}
