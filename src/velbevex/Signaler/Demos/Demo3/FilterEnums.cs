/*
 * Demo filter options: AND or OR combination, and the object traits a filter can name.
 */
namespace velbevex.Signaler.Demos.Demo3
{
    public enum FilterType
    {
        And,
        Or
    }

    public enum ObjectType
    {
        Orange,
        Blue,
        Purple,
        Cube,
        Quad,
        Cylinder,
        Rotating,
        NotRotating
    }
}
