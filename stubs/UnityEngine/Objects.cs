// Stand-in for the Unity engine (not Unity's code): objects, components, transforms and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the object's GameObject with its children and components: public fields are
        /// copied, lists and [Serializable] classes deeply, and references inside the copied tree
        /// point at the copies. The copy enters the scene under parent and is awakened.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original as GameObject ?? ((Component)(Object)original).gameObject, map);
            foreach (var (from, to) in map.Where(p => p.Key is Component).ToList()) CopyFields(from, to, map);
            copy.name += "(Clone)";
            copy.template = false;
            if (parent != null) copy.transform.SetParent(parent, false);
            PlayerLoop.Awaken(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { template = true, layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in source.transform.children) CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static object CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Copies only public fields that are not readonly, whereas Unity also copies private
            // fields marked [SerializeField] and skips public ones marked [NonSerialized].
            foreach (var f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (!f.IsInitOnly) f.SetValue(to, CopyValue(f.GetValue(from), map));
            return to;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            var type = value?.GetType();
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = Array.CreateInstance(type.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(type);
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
                case not null when type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false):
                    return CopyFields(value, Activator.CreateInstance(type), map);
                default: return value;
            }
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => PlayerLoop.pendingDestroy.Add(obj);

        // One scene here: nothing is unloaded but by PlayerLoop.Reset, which ends every object.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        /// <summary>A template (prefab) root: it and its children stay out of the scene.</summary>
        internal bool template;
        internal bool active = true;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            PlayerLoop.objects.Add(this);
        }

        /// <summary>For the host: a prefab, never awakened or updated; Instantiate puts copies in the scene.</summary>
        public static GameObject CreatePrefab(string name) => new(name) { template = true };

        internal bool inScene
        {
            get
            {
                var root = transform;
                while (root.parent != null) root = root.parent;
                return !destroyed && !root.gameObject.template;
            }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value) PlayerLoop.Awaken(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true).SelectMany(r => r.types))
                if (GetComponent(required) == null) AddComponent(required);
            var c = Attach((Component)Activator.CreateInstance(type, true));
            PlayerLoop.Awaken(this);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: setting it calls no OnEnable or OnDisable, which Unity's enabled
        /// property does on a MonoBehaviour.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var (pos, rot) = (position, rotation);
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are restored, whereas Unity with worldPositionStays also
            // adjusts localScale to keep the world scale.
            if (worldPositionStays) (position, rotation) = (pos, rot);
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                var p = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                var s = parent.lossyScale;
                localPosition = new(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public class ScriptableObject : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed and without a setter here, whereas Unity's fixedDeltaTime defaults to 0.02 but can
        /// be set.
        /// </summary>
        public static float fixedDeltaTime => .02f;
        // The clock is simulated: real time is game time here.
        public static float realtimeSinceStartup => time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new();
        public static Object Load(string path) => assets.GetValueOrDefault(path);
        /// <summary>For the host: puts an asset where a Resources folder would hold it.</summary>
        public static void Add(string path, Object asset) => assets[path] = asset;
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute(string header) : Attribute { public readonly string header = header; }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu(string itemName) : Attribute { public readonly string itemName = itemName; }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent(params Type[] types) : Attribute
    {
        public readonly Type[] types = types;
    }
}
