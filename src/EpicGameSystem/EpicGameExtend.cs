/*
 * Declares a component deriving from the generic SingletonMonoBehaviour base, adding no members of
 * its own.
 */
namespace EpicGameSystem
{
    public class EpicGameExtend : SingletonMonoBehaviour<EpicGameExtend>
    {
    }
}
