/*
 * Three meal sizes, numbered from Small = 0 through Large = 2.
 */
namespace Utilities
{
    public enum MealSize
    {
        Small = 0, Medium, Large
    }
}
