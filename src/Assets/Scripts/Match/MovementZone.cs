using UnityEngine;

// The part of the pitch an agent may move in. Area is in pitch units: -1..1 across (x) and along (z) the pitch.
public class MovementZone : MonoBehaviour
{
    const float FIELD_HALF_WIDTH = 29f;
    const float FIELD_HALF_LENGTH = 45f;

    public Rect Area = new Rect(-1, -1, 2, 2);

    public float MinX { get { return Area.x * FIELD_HALF_WIDTH; } }
    public float MaxX { get { return (Area.x + Area.width) * FIELD_HALF_WIDTH; } }
    public float MinZ { get { return Area.y * FIELD_HALF_LENGTH; } }
    public float MaxZ { get { return (Area.y + Area.height) * FIELD_HALF_LENGTH; } }

    public bool IsPointInZone(Vector3 point)
    {
        return point.x >= MinX && point.x <= MaxX && point.z >= MinZ && point.z <= MaxZ;
    }
}
