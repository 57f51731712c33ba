/*
 * Seven ordered experience sizes, from VerySmall at 0 to Boss at 6.
 */
namespace EXPSystem
{
  public enum ExpSize
  {
    VerySmall,
    Small,
    Medium,
    Big,
    Large,
    MiniBoss,
    Boss
  }
}
