/*
 * Target platforms; PC = 0 is the default value.
 */
namespace Utilities
{
    public enum Platform
    {
        PC = 0, NintendoSwitch, PS, XBox
    }
}
