// Stand-in for Unity's UnityEngine.SocialPlatforms namespace: only its Range type (plain engine replacement; no Unity code).
namespace UnityEngine.SocialPlatforms
{
    /// <summary>A range of leaderboard entries: the first and the count.</summary>
    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }
}
