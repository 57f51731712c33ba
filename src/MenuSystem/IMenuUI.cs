/*
 * Menu display contract: show, optionally playing a start animation (false by default), and tear
 * down.
 */
namespace MenuSystem
{
  public interface IMenuUI
  {
    void ShowDisplay(bool isPlayStartAnimation = false);
    void TeardownDisplay();
  }
}
