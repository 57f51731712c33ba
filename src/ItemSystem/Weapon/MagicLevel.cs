/*
 * Eight magic levels valued 0 to 7: NotLearned first, then Beginner, then Intermediate and Master
 * variants with A/B suffixes.
 */
namespace ItemSystem.Weapon
{
    public enum MagicLevel
    {
        NotLearned,
        Beginner,
        Intermediate_A,
        Intermediate_B,
        Master_A_A,
        Master_A_B,
        Master_B_A,
        Master_B_B
    }
}
