/*
 * Declares a component deriving from the generic SingletonMonoBehaviour base, adding no members of
 * its own.
 */
namespace Steam
{
    public class SteamExtended : SingletonMonoBehaviour<SteamExtended>
    {
    }
}
