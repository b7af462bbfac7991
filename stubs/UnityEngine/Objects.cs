// Stand-in for the Unity engine: objects, components, the hierarchy and the engine's static helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Destruction takes effect at once here, so the object equals null right after the call. Unity
    /// instead delays the actual destruction until after the current Update loop.
    /// </summary>
    public class Object
    {
        private bool _destroyed;

        public string name;

        private static bool Dead(Object o) => o is null || o._destroyed;

        /// <summary>As in the engine, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b) => (Dead(a) && Dead(b)) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only the root's own components are copied, each by a shallow MemberwiseClone, and no
        /// children are cloned. Unity's Instantiate clones the whole hierarchy and deep-copies
        /// serialized fields.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component c in original.GetComponents<Component>())
            {
                if (!(c is Transform))
                {
                    copy.Add(c.Copy());
                }
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            obj._destroyed = true;
            if (obj is GameObject go)
            {
                Engine.Objects.Remove(go);
                foreach (Component c in go.GetComponents<Component>())
                {
                    c._destroyed = true;
                }
                foreach (Transform child in go.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            else if (obj is Component c)
            {
                c.gameObject.Remove(c);
            }
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>
        /// Only root objects are matched by the first name, and only the first active root of that
        /// name is tried. A child reached through the path is returned even when inactive. Unity's
        /// Find without a slash searches active objects at any depth, and it returns only active
        /// objects.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split(new[] { '/' }, 2);
            foreach (GameObject go in Engine.Objects)
            {
                if (go.activeSelf && go.name == names[0] && go.transform.parent == null)
                {
                    return names.Length == 1 ? go : go.transform.Find(names[1])?.gameObject;
                }
            }
            return null;
        }

        /// <summary>Also creates the [Serializable] class fields that the engine would deserialize.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = Add(new T());
            for (Type t = typeof(T); t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.FieldType.IsDefined(typeof(SerializableAttribute))
                        && f.FieldType.GetConstructor(Type.EmptyTypes) != null && f.GetValue(component) == null)
                    {
                        f.SetValue(component, Activator.CreateInstance(f.FieldType));
                    }
                }
            }
            return component;
        }

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        internal void Remove(Component component) { _components.Remove(component); }

        public T GetComponent<T>() where T : class => _components.Find(c => c is T) as T;

        public T[] GetComponents<T>() where T : class => _components.FindAll(c => c is T).ConvertAll(c => c as T).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() where T : class => gameObject.GetComponents<T>();

        /// <summary>
        /// Inactive children are searched too. Unity's GetComponentInChildren skips inactive
        /// objects unless includeInactive is passed.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                found = found ?? child.GetComponentInChildren<T>();
            }
            return found;
        }

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        /// <summary>A child by name, or by a "a/b/c" path; inactive ones too.</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
            {
                found = found?._children.Find(c => c.gameObject.name == name);
            }
            return found;
        }

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) { Engine.Run(this, routine); }

        public void StopAllCoroutines() { Engine.Stop(this); }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    /// <summary>Log and LogError print; nothing is drawn.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// deltaTime is always the fixed 0.02 s step here, whereas in Unity it is the measured time
        /// of the last frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
    }

    /// <summary>The buttons and axes are set by whoever plays the input (SetButton, SetAxis).</summary>
    public static class Input
    {
        private static readonly HashSet<string> _buttons = new HashSet<string>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static bool GetButton(string name) => _buttons.Contains(name);
        public static float GetAxis(string name) => _axes.TryGetValue(name, out float value) ? value : 0f;

        public static void SetButton(string name, bool down)
        {
            if (down) _buttons.Add(name); else _buttons.Remove(name);
        }

        public static void SetAxis(string name, float value) { _axes[name] = value; }
    }
}
