// Replacement for WhiteCat.Paths' MoveAlongPathPhysics (WhiteCat Paths is not here): each fixed step, after the scripts', it places its object at `distance` along `path`.
using UnityEngine;

namespace WhiteCat.Paths
{
    public class MoveAlongPathPhysics : MonoBehaviour
    {
        public Path path;
        public float distance;

        internal override void EngineFixedUpdate()
        {
            if (path == null)
                return;
            transform.position = path.GetPoint(path.GetLocationByLength(distance), Space.World);
        }
    }
}
