/*
 * Response payload holding one asteroid count.
 */
namespace velbevex.Signaler.Demos.Demo6
{
    public struct GetAsteroidCountResponse
    {
        public int count;
    }
}
