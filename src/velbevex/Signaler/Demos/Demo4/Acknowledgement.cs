/*
 * Demo signal payload that carries one text string.
 */
namespace velbevex.Signaler.Demos.Demo4
{
    public struct Acknowledgement
    {
        public string text;
    }
}
