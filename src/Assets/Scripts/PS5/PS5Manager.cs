/*
 * Declares an empty component that adds nothing to its SingletonMonoBehaviour base.
 */
namespace Assets.Scripts.PS5
{
    public class PS5Manager:SingletonMonoBehaviour<PS5Manager>
    {
    }
}
