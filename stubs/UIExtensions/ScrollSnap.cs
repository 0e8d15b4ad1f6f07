// Stand-in for UnityEngine.UI.Extensions' scroll snaps (the UI Extensions package is not here): keeps the current page, draws nothing.
namespace UnityEngine.UI.Extensions
{
    public class ScrollSnapBase : MonoBehaviour
    {
        public int _currentPage;

        public void GoToScreen(int screenIndex)
        {
            _currentPage = screenIndex;
        }
    }

    public class HorizontalScrollSnap : ScrollSnapBase
    {
        public void UpdateLayout()
        {
        }
    }

    public class VerticalScrollSnap : ScrollSnapBase
    {
        public void Repaint()
        {
        }
    }
}
