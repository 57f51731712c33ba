/*
 * Contract for interactable objects: checks for availability and auto-interaction, plus the
 * interact action itself.
 */
namespace ItemSystem
{
  public interface IInteractable
  {
    bool GetIsInteractable();

    bool GetIsAutoInteract();

    void OnInteract();
  }
}
