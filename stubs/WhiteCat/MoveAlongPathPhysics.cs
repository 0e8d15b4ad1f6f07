// Replacement for WhiteCat.Paths' MoveAlongPathPhysics (WhiteCat Paths is not here): setting `distance` places its object at that distance along `path`, and so does each fixed step after the scripts'.
using UnityEngine;

namespace WhiteCat.Paths
{
    public class MoveAlongPathPhysics : MonoBehaviour
    {
        public Path path;
        float m_Distance;

        // On an open path the distance stays within the path's length.
        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = path != null ? Mathf.Clamp(value, 0f, path.length) : value; EngineFixedUpdate(); }
        }

        internal override void EngineFixedUpdate()
        {
            if (path == null)
                return;
            transform.position = path.GetPoint(path.GetLocationByLength(distance), Space.World);
        }
    }
}
