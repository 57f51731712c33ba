/*
 * Contract for UI owners that select one of their buttons by integer index.
 */
namespace MenuSystem
{
  public interface IButtonOwner
  {
    void SelectButtonWithIndex(int index);
  }
}
