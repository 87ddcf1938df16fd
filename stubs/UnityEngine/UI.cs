// Stand-in for the Unity engine: the UI components Button and Image, and the EventSystems namespace.
namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;

        internal override void CopyStateFrom(Component original)
        {
            base.CopyStateFrom(original);
            interactable = ((Button)original).interactable;
        }
    }

    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        // No tween: the colour is set at once.
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            color = targetColor;
        }

        internal override bool RequiresRectTransform
        {
            get { return true; }
        }

        internal override void CopyStateFrom(Component original)
        {
            base.CopyStateFrom(original);
            color = ((Image)original).color;
        }
    }
}

namespace UnityEngine.EventSystems
{
    // The scripts only import this namespace; a namespace without any type does not reach other
    // assemblies, so this empty internal class keeps `using UnityEngine.EventSystems;` compiling.
    internal static class NamespaceMarker
    {
    }
}
