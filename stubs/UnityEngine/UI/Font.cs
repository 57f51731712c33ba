// Stand-in for Unity's UnityEngine.Font (plain engine replacement; no Unity code).
namespace UnityEngine
{
    /// <summary>A font asset: only a name (nothing is drawn).</summary>
    public class Font : Object { }
}
