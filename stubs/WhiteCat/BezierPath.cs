// Replacement for WhiteCat.Paths' BezierPath (WhiteCat Paths is not here): nodes with middle, back and forward control points, joined by cubic Bezier segments.
// Moving a node's middle control point carries its back and forward control points with it. Control points are in the path's local space.
using System.Collections.Generic;
using UnityEngine;

namespace WhiteCat.Paths
{
    public class BezierPath : Path
    {
        class Node
        {
            public Vector3 middle;
            public Vector3 back;
            public Vector3 forward;

            public Node Copy()
            {
                return (Node)MemberwiseClone();
            }
        }

        List<Node> m_Nodes = DefaultNodes();

        protected override int segmentCount { get { return m_Nodes.Count - 1; } }

        public override void Reset()
        {
            m_Nodes = DefaultNodes();
        }

        public void SetMiddleControlPoint(int nodeIndex, Vector3 point)
        {
            Node node = m_Nodes[nodeIndex];
            Vector3 offset = point - node.middle;
            node.middle = point;
            node.back += offset;
            node.forward += offset;
        }

        public void SetBackControlPoint(int nodeIndex, Vector3 point)
        {
            m_Nodes[nodeIndex].back = point;
        }

        public void SetForwardControlPoint(int nodeIndex, Vector3 point)
        {
            m_Nodes[nodeIndex].forward = point;
        }

        // The new node starts as a copy of its neighbour; callers then place its control points.
        public void InsertNode(int nodeIndex)
        {
            m_Nodes.Insert(nodeIndex, m_Nodes[nodeIndex > 0 ? nodeIndex - 1 : 0].Copy());
        }

        protected override Vector3 GetSegmentPoint(int segment, float time)
        {
            Node a = m_Nodes[segment];
            Node b = m_Nodes[segment + 1];
            float u = 1f - time;
            return a.middle * (u * u * u) + a.forward * (3f * u * u * time) + b.back * (3f * u * time * time) + b.middle * (time * time * time);
        }

        static List<Node> DefaultNodes()
        {
            return new List<Node>
            {
                new Node { middle = Vector3.zero, back = new Vector3(0f, 0f, -1f / 3f), forward = new Vector3(0f, 0f, 1f / 3f) },
                new Node { middle = Vector3.forward, back = new Vector3(0f, 0f, 2f / 3f), forward = new Vector3(0f, 0f, 4f / 3f) }
            };
        }
    }
}
