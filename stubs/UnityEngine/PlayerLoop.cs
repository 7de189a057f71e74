// Stand-in for the Unity engine (not Unity's code): the player loop that calls the scripts, and
// the box physics that moves bodies, sends trigger messages and answers raycasts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>For the host: runs frames on a simulated clock, as the engine would.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Object> pendingDestroy = new();
        static float fixedTime;

        /// <summary>Ends every object and sets the clock and the engine's state back, like a fresh start.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToList()) Destroy(g);
            objects.Clear();
            pendingDestroy.Clear();
            Time.time = fixedTime = 0;
            Physics.touching.Clear();
            Resources.assets.Clear();
            Shader.globals.Clear();
            Gizmos.wireCubes.Clear();
            RenderTexture.active = null;
            InputSystem.InputSystem.loaded = null;
        }

        /// <summary>
        /// One frame of dt seconds: each fixed step that falls due (FixedUpdate, then physics),
        /// then Update, then the frame's Destroy calls. Start runs before a behaviour's first call.
        /// </summary>
        public static void Frame(float dt = 1 / 60f)
        {
            Time.time += dt;
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = dt;
            Send("Update");
            foreach (var o in pendingDestroy.ToList()) Destroy(o);
            pendingDestroy.Clear();
        }

        public static void Run(float seconds, float dt = 1 / 60f)
        {
            for (var end = Time.time + seconds - 1e-4f; Time.time < end;) Frame(dt);
        }

        /// <summary>For the host: what the editor does for a selected object's gizmos.</summary>
        public static void DrawGizmosSelected(GameObject g)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>()) Invoke(b, "OnDrawGizmosSelected");
        }

        static void Destroy(Object o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            if (o is Component c) c.gameObject.components.Remove(c);
            if (o is not GameObject g) return;
            foreach (var child in g.transform.children.ToList()) Destroy(child.gameObject);
            foreach (var component in g.components) component.destroyed = true;
            g.transform.SetParent(null, false);
            objects.Remove(g);
        }

        static IEnumerable<GameObject> Tree(GameObject g) =>
            g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)).Prepend(g);

        internal static List<T> Live<T>() => objects.Where(g => g.transform.parent == null && g.inScene).SelectMany(Tree)
            .Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        /// <summary>Awake for the behaviours that have just entered the scene active.</summary>
        internal static void Awaken(GameObject g)
        {
            if (!g.inScene || !g.activeInHierarchy) return;
            foreach (var b in Tree(g).Where(x => x.activeInHierarchy).SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList())
                if (!b.awoken) { b.awoken = true; Invoke(b, "Awake"); }
        }

        static void Send(string message)
        {
            var live = Live<MonoBehaviour>();
            foreach (var b in live)
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Invoke(b, "Start"); }
            foreach (var b in live)
                if (b.isActiveAndEnabled) Invoke(b, message);
        }

        internal static void SendTo(GameObject g, string message, object arg)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Invoke(b, message, arg);
        }

        static void Invoke(MonoBehaviour b, string message, params object[] args) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>The world-axis box around the turned and scaled box.</summary>
        public override Bounds bounds
        {
            get
            {
                var e = Vector3.Scale(transform.lossyScale, size) / 2;
                var r = transform.rotation;
                static Vector3 Abs(Vector3 v) => new(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));
                var extents = Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z));
                return new Bounds(transform.TransformPoint(center), extents * 2);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> touching = new();

        /// <summary>
        /// Moves each body by its velocity, then sends OnTriggerEnter to both sides of a pair that
        /// has begun to overlap (one a trigger, one with a body) and OnTriggerStay while it stays.
        /// </summary>
        internal static void Step()
        {
            foreach (var body in PlayerLoop.Live<Rigidbody>()) body.transform.position += body.linearVelocity * Time.fixedDeltaTime;
            var colliders = PlayerLoop.Live<Collider>().Where(c => c.enabled).ToList();
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if ((a.isTrigger || b.isTrigger) && (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null) && Overlap(a.bounds, b.bounds))
                        now.Add((a, b));
                }
            }
            var before = touching.ToHashSet();
            touching.Clear();
            foreach (var (a, b) in now)
            {
                touching.Add((a, b));
                var message = before.Contains((a, b)) || before.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter";
                PlayerLoop.SendTo(a.gameObject, message, b);
                PlayerLoop.SendTo(b.gameObject, message, a);
            }
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
                if (MathF.Abs(a.center[i] - b.center[i]) >= (a.size[i] + b.size[i]) / 2) return false;
            return true;
        }

        /// <summary>Every box on the mask's layers that the ray crosses within maxDistance.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in PlayerLoop.Live<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0))
            {
                var box = c.bounds;
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (MathF.Abs(d[i]) < 1e-8f)
                    {
                        if (origin[i] < box.min[i] || origin[i] > box.max[i]) far = -1;
                        continue;
                    }
                    float t1 = (box.min[i] - origin[i]) / d[i], t2 = (box.max[i] - origin[i]) / d[i];
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near <= far) hits.Add(new RaycastHit { collider = c });
            }
            return hits.ToArray();
        }
    }
}
