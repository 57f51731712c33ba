// Stand-in helper (not Unity's): the text a player would read off a UI component, for the host's screen listing.
namespace UnityEngine.UI
{
    /// <summary>
    /// Implemented by every stand-in component that shows text (UnityEngine.UI.Text, TMPro's text components).
    /// UIHost.VisibleTexts lists the text of the active, enabled ones.
    /// </summary>
    internal interface IVisibleText
    {
        /// <summary>The text as shown (null or empty when nothing is shown).</summary>
        string VisibleText { get; }
    }
}
