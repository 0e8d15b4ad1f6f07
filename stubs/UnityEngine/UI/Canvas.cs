// Stand-in for UnityEngine.Canvas, CanvasGroup and GUIContent (Unity engine is not here): plain holders; CanvasGroup.interactable gates Selectables below it.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class GUIContent
    {
    }
}
