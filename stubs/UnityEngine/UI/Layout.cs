// Stand-in for UnityEngine.UI layout groups (Unity engine is not here): plain holders, nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }
}
