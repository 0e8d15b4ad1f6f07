// Replacement for Unity's physics scene (Unity engine is not here): registry of colliders and bodies, the fixed-step integration, the trigger and collision messages of overlapping rounded shapes and a body put back on the still solid it sank into.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static Dictionary<(Collider, Collider), bool> s_Touching = new Dictionary<(Collider, Collider), bool>();
        static readonly int[] s_IgnoredLayers = new int[32];
        static readonly HashSet<(Collider, Collider)> s_IgnoredPairs = new HashSet<(Collider, Collider)>();
        // Solid shapes touch within the sum of their contact offsets (0.01 each by default), so a body resting on another stays in contact.
        const float ContactDistance = 0.02f;
        static float s_LastFixedTime = -1f;
        static int s_LastFrame = -1;

        // The project's physics settings: its layer collision matrix keeps agents and the ball apart.
        static PhysicsWorld() { IgnoreLayers(LayerMask.NameToLayer("LAYER_AGENT"), LayerMask.NameToLayer("LAYER_BALL"), true); }

        internal static void Register(Collider c) { if (!s_Colliders.Contains(c)) s_Colliders.Add(c); }

        internal static void Register(Rigidbody b) { if (!s_Bodies.Contains(b)) s_Bodies.Add(b); }

        static (Collider, Collider) Key(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }

        internal static void IgnoreLayers(int layer1, int layer2, bool ignore)
        {
            if (ignore)
            {
                s_IgnoredLayers[layer1] |= 1 << layer2;
                s_IgnoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                s_IgnoredLayers[layer1] &= ~(1 << layer2);
                s_IgnoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        static bool Live(Component c) { return c != null && c.gameObject.activeInHierarchy && c.gameObject.scene.isLoaded; }

        internal static List<Collider> Colliders()
        {
            s_Colliders.RemoveAll(c => c == null);
            return s_Colliders.Where(c => c.enabled && Live(c)).ToList();
        }

        // Runs once per fixed step, from the first body's engine hook (after every script's FixedUpdate).
        internal static void Step()
        {
            if (Time.fixedTime == s_LastFixedTime && Time.frameCount == s_LastFrame)
                return;
            if (Time.fixedTime < s_LastFixedTime)
                s_Touching.Clear();
            s_LastFixedTime = Time.fixedTime;
            s_LastFrame = Time.frameCount;
            s_Bodies.RemoveAll(b => b == null);
            foreach (Rigidbody b in s_Bodies.Where(Live).ToList())
                b.Integrate(Time.fixedDeltaTime);
            Contacts();
        }

        static void Contacts()
        {
            List<Collider> cols = Colliders();
            Rigidbody[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] boxes = cols.Select(c => c.bounds).ToArray();
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || (a.CoreRadius == 0f && b.CoreRadius == 0f))
                        continue;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic))
                        continue;
                    if ((s_IgnoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0 || s_IgnoredPairs.Contains(Key(a, b)))
                        continue;
                    float margin = trigger ? 0f : ContactDistance;
                    if (!Touch(boxes[i], boxes[j], margin) || a == null || b == null || !Overlap(a, b, margin, out Vector3 point, out Vector3 normal, out float depth))
                        continue;
                    var key = Key(a, b);
                    now[key] = trigger;
                    Send(a, b, trigger, s_Touching.ContainsKey(key) ? "Stay" : "Enter", point, normal);
                    if (!trigger && rb == null)
                        PushOut(ra, normal, depth);
                    else if (!trigger && ra == null)
                        PushOut(rb, -normal, depth);
                }
            foreach (var pair in s_Touching)
                if (!now.ContainsKey(pair.Key) && pair.Key.Item1 != null && pair.Key.Item2 != null)
                    Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit", Vector3.zero, Vector3.zero);
            s_Touching = now;
        }

        static bool Touch(Bounds a, Bounds b, float margin)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents + Vector3.one * margin;
            return System.Math.Abs(d.x) <= e.x && System.Math.Abs(d.y) <= e.y && System.Math.Abs(d.z) <= e.z;
        }

        // The only contact response: a moving body that sank into a still solid (the ball resting on the pitch) is put back on its surface.
        static void PushOut(Rigidbody body, Vector3 normal, float depth)
        {
            if (body == null || body.isKinematic || depth <= 0f)
                return;
            body.transform.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
                body.velocity -= normal * into;
        }

        // Closest points of the two cores by alternating projection; the normal points from b towards a.
        static bool Overlap(Collider a, Collider b, float margin, out Vector3 point, out Vector3 normal, out float depth)
        {
            Vector3 q = b.CoreClosest(a.transform.position), p = a.CoreClosest(q);
            for (int k = 0; k < 16; k++)
            {
                q = b.CoreClosest(p);
                p = a.CoreClosest(q);
            }
            float dist = (p - q).magnitude;
            point = normal = Vector3.zero;
            depth = a.CoreRadius + b.CoreRadius - dist;
            if (dist > a.CoreRadius + b.CoreRadius + margin)
                return false;
            if (dist > 1e-5f)
                normal = (p - q) / dist;
            else if (b.CoreRadius == 0f)
                normal = b.NormalAt(p);
            else if (a.CoreRadius == 0f)
                normal = -a.NormalAt(q);
            else
                normal = Vector3.up;
            point = q + normal * b.CoreRadius;
            return true;
        }

        static void Send(Collider a, Collider b, bool trigger, string phase, Vector3 point, Vector3 normal)
        {
            if (trigger)
            {
                Deliver(a, "OnTrigger" + phase, b);
                Deliver(b, "OnTrigger" + phase, a);
                return;
            }
            Deliver(a, "OnCollision" + phase, new Collision { collider = b, contacts = phase == "Exit" ? new ContactPoint[0] : new[] { new ContactPoint { point = point, normal = normal } } });
            Deliver(b, "OnCollision" + phase, new Collision { collider = a, contacts = phase == "Exit" ? new ContactPoint[0] : new[] { new ContactPoint { point = point, normal = -normal } } });
        }

        static void Deliver(Collider self, string message, object arg)
        {
            if (self == null)
                return;
            GameObject go = self.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
