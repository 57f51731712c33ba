// Host-only API of the UI stand-in (not Unity's): click, type, choose and read the screen, for the start and the tests.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// What a player does to the UI, done by the host: click an object, type into an InputField, choose a Dropdown
    /// option, hover; and what a player reads: the text of every shown Text (and other IVisibleText components).
    /// </summary>
    public static class UIHost
    {
        /// <summary>
        /// Clicks go as a left mouse click does: the first object from go up its parents that has a click handler
        /// receives OnPointerClick on each of its active, enabled handlers in component order (a Button among them
        /// invokes onClick when interactable). Returns false when go is inactive, out of the pointer's reach (under a
        /// CanvasGroup with blocksRaycasts off) or nothing handled the click.
        /// </summary>
        public static bool Click(GameObject go)
        {
            if (!Reachable(go)) return false;
            GameObject target = HandlerObject<IPointerClickHandler>(go);
            if (target == null) return false;
            var data = new PointerEventData
            {
                button = PointerEventData.InputButton.Left,
                position = ScreenPosition(target),
                pointerEnter = go,
                pointerPress = target
            };
            foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(target))
                Host.Guard(() => h.OnPointerClick(data));
            return true;
        }

        /// <summary>
        /// Moves the pointer onto go: OnPointerEnter on the handlers of go and of each parent (as Unity sends enter up
        /// the hierarchy). Returns false when go is out of the pointer's reach (as for Click) or there is no handler.
        /// </summary>
        public static bool Hover(GameObject go)
        {
            if (!Reachable(go)) return false;
            bool any = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                GameObject target = t.gameObject;
                var data = new PointerEventData { position = ScreenPosition(go), pointerEnter = target };
                foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(target))
                {
                    any = true;
                    Host.Guard(() => h.OnPointerEnter(data));
                }
            }
            return any;
        }

        /// <summary>
        /// Types into the InputField on go (or below it) as a player does: sets text (raising onValueChanged when it
        /// changes) and ends the edit (raising onEndEdit). Returns false when there is no usable InputField.
        /// </summary>
        public static bool Type(GameObject go, string text)
        {
            InputField field = Find<InputField>(go);
            if (field == null || !field.CanUse()) return false;
            Host.Guard(() => field.text = text);
            Host.Guard(field.EndEdit);
            return true;
        }

        /// <summary>
        /// Chooses option index of the Dropdown on go (or below it): sets value (raising onValueChanged when it
        /// changes). Returns false when there is no usable Dropdown or the index is outside its options.
        /// </summary>
        public static bool Choose(GameObject go, int index)
        {
            Dropdown dropdown = Find<Dropdown>(go);
            if (dropdown == null || !dropdown.CanUse() || index < 0 || index >= dropdown.options.Count) return false;
            Host.Guard(() => dropdown.value = index);
            return true;
        }

        /// <summary>
        /// The text a player sees, in scene order (roots in creation order, each depth first): the non-empty text of
        /// every active, enabled Text (and other IVisibleText component) that no enclosing CanvasGroup hides with alpha 0,
        /// that is on the screen and that no full, opaque Image drawn after it covers.
        /// </summary>
        public static List<string> VisibleTexts()
        {
            var result = new List<string>();
            foreach (GameObject root in Host.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
            {
                var texts = new List<string>();
                foreach (Component c in root.GetComponentsInChildren<Component>(false))
                {
                    if (Covers(c)) texts.Clear();
                    if (!(c is IVisibleText v) || !IsShown(c)) continue;
                    string text = v.VisibleText;
                    if (!string.IsNullOrEmpty(text)) texts.Add(text);
                }
                result.AddRange(texts);
            }
            return result;
        }

        /// <summary>
        /// A shown, opaque Image stretched over its whole parent covers everything drawn before it in its canvas
        /// (UI draws in hierarchy order, later on top).
        /// </summary>
        private static bool Covers(Component c) =>
            c is Image image && image.transform is RectTransform rect && rect.anchorMin == Vector2.zero && rect.anchorMax == Vector2.one &&
            image.color.a >= 1f && IsShown(image) && CanvasGroup.EffectiveAlpha(image.gameObject) >= 1f;

        /// <summary>
        /// Whether a UI component is shown: active and enabled, not under an enabled CanvasGroup of alpha 0, and not
        /// moved off the screen (its rectangle in the root canvas, from its size and the local positions of its UI
        /// parents, lies wholly beyond the screen's half width or half height from the centre).
        /// </summary>
        public static bool IsShown(Component c)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return false;
            if (c is Behaviour b && !b.enabled) return false;
            return CanvasGroup.EffectiveAlpha(c.gameObject) > 0f && OnScreen(c.transform);
        }

        private static bool OnScreen(Transform t)
        {
            Vector2 half = t is RectTransform rect ? rect.sizeDelta / 2f : Vector2.zero;
            Vector2 position = Vector2.zero;
            for (; t is RectTransform && t.parent != null; t = t.parent)
            {
                position = Vector2.Scale(position, t.localScale) + (Vector2)t.localPosition;
                half = Vector2.Scale(half, t.localScale);
            }
            return Mathf.Abs(position.x) - Mathf.Abs(half.x) <= Screen.width / 2f && Mathf.Abs(position.y) - Mathf.Abs(half.y) <= Screen.height / 2f;
        }

        private static bool Reachable(GameObject go) => go != null && go.activeInHierarchy && CanvasGroup.AllowsRaycasts(go);

        private static T Find<T>(GameObject go) where T : Component
        {
            if (go == null || !go.activeInHierarchy) return null;
            return go.GetComponent<T>() ?? go.GetComponentInChildren<T>();
        }

        /// <summary>The first object from go up its parents with an active, enabled handler of type T.</summary>
        private static GameObject HandlerObject<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        private static List<T> Handlers<T>(GameObject go) =>
            go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();

        private static Vector2 ScreenPosition(GameObject go) => go.transform.position;
    }
}
