/*
 * An immutable width and height pair, in pixels, which the options menu passes to
 * Screen.SetResolution.
 */
namespace MenuSystem.OptionMenu
{
    public readonly struct Resolutions
    {
        public readonly int Horizontal;
        public readonly int Vertical;

        public Resolutions(int horizontal, int vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }
    }
}
