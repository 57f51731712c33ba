/*
 * Demo signal payload carrying one line of text.
 */
namespace velbevex.Signaler.Demos.Demo1
{
    public struct SaySomething
    {
        public string text;
    }
}
