// Stand-in for UnityEngine.Plane (Unity engine is not here): real plane and ray intersection.
namespace UnityEngine
{
    public struct Plane
    {
        Vector3 m_normal;
        float m_distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_normal = inNormal.normalized;
            m_distance = -Vector3.Dot(m_normal, inPoint);
        }

        public Vector3 normal { get { return m_normal; } }
        public float distance { get { return m_distance; } }

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_normal);
            float toPlane = -Vector3.Dot(ray.origin, m_normal) - m_distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
