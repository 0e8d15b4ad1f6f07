// Stand-in for UnityEngine.Physics queries and hit data (Unity engine is not here): real ray casts against the box, sphere and capsule colliders in the scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get
            {
                Rigidbody body = collider != null ? collider.attachedRigidbody : null;
                return body != null ? body.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return new RaycastHit { collider = collider }.transform; } }
        public GameObject gameObject { get { return transform.gameObject; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
            s_Names[8] = "LAYER_GROUND";
            s_Names[9] = "LAYER_TOUCH_INIT";
            s_Names[10] = "LAYER_TOUCH_SWIPE";
            s_Names[11] = "LAYER_INTERACT_BALL";
            s_Names[12] = "LAYER_AGENT";
            s_Names[13] = "LAYER_GOALKEEPER_MINIGAME";
            s_Names[14] = "LAYER_BALL";
        }

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(s_Names, layerName); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = Cast(ray, maxDistance, layerMask, queryTriggerInteraction).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        static IEnumerable<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            if (ray.direction.sqrMagnitude == 0f)
                yield break;
            foreach (Collider c in PhysicsWorld.Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && triggers == QueryTriggerInteraction.Ignore))
                    continue;
                if (c.Cast(ray, maxDistance, out float distance, out Vector3 normal))
                    yield return new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = c };
            }
        }
    }
}
