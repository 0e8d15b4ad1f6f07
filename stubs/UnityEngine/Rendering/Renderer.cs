// Stand-in for UnityEngine.Renderer and its kinds (Unity engine is not here): plain holders of materials and line points, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        int m_MaterialOwner;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        // The first use after an assignment makes this renderer's own copy of its shared material (again in a clone made by Instantiate).
        public Material material
        {
            get
            {
                if (m_MaterialOwner != GetInstanceID() || sharedMaterial == null)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material { name = name };
                    m_MaterialOwner = GetInstanceID();
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_MaterialOwner = 0;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count < value)
                    m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value)
                    m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_Positions.Count; i++)
                m_Positions[i] = positions[i];
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        public void Clear() { }
    }

    public class LODGroup : Component
    {
        public void ForceLOD(int index) { }
    }
}
