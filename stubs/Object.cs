// Stand-in for UnityEngine's object model: Object (with the engine's fake null), GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform, and Instantiate's copy of a hierarchy. The lifecycle
// messages are run by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // A destroyed object compares equal to null, as in the engine.
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copier.Copy(original, parent);

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.destroyQueue.Add(obj);
            }
        }

        // Keeps the object's whole root hierarchy.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            Engine.Roots().Find(root => Engine.Subtree(root).Contains(go)).persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        // Components on active scene objects.
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.SceneObjects().SelectMany(go => go.Components<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;
        internal bool persistent;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform here, so a cast to RectTransform always succeeds;
            // Unity gives a plain Transform unless a RectTransform is added.
            transform = new RectTransform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Any string is compared as it is here, whereas Unity reports an error for a tag that is
        /// not defined in the project.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>() => Components<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Subtree(this, !includeInactive).SelectMany(go => go.Components<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Sync(c);
            return c;
        }

        /// <summary>
        /// A tag that no active object carries gives null here, and the tag is never checked
        /// against the project's tags; Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.SceneObjects().Find(go => go.tag == tag);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        internal List<T> Components<T>() => components.OfType<T>().ToList();
    }

    // Engine bookkeeping lives in Component and Object; Instantiate copies only the fields below them.
    public class Component : Object
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                Engine.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                c.done = true;
                return c;
            }
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines() => Engine.coroutines.FindAll(c => c.owner == this).ForEach(c => c.done = true);
    }

    // Positions add up the parent chain; rotation and scale do not move children here.
    public class Transform : Component
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Link(parent);
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.Refresh(gameObject);
        }

        internal void Link(Transform parent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// Treated as the local position with no anchors here; Unity measures it from the anchors'
        /// reference point, so the two agree only when that point lies at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        /// <summary>
        /// The pivot is fixed at the centre here: a sizeDelta of 100x40 gives a rect at (-50, -20)
        /// sized 100x40. In Unity the rect's corner moves with the pivot, and its size also depends
        /// on the anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }

    // Instantiate: a new object per original object and a new component per component (made with its
    // constructor), then the serialized fields copied; references into the copied hierarchy point at the
    // copies. The stand-ins' own components copy all their fields that are not [NonSerialized].
    static class Copier
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Copy<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.transform.Link(parent);
            Engine.Refresh(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    var twin = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(twin);
                    map[c] = twin;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!own && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        // The field types the engine serializes in the project's classes.
        static bool Serialized(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
                || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (Cloned(t) && !typeof(Delegate).IsAssignableFrom(t));
        }

        static bool Cloned(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object twin) ? twin : o;
            }
            // A listener on an object of the copied hierarchy calls that object's copy, as the engine's
            // persistent listeners do.
            if (value is Delegate call && call.Target is Object target && map.TryGetValue(target, out Object twinTarget))
            {
                return Delegate.CreateDelegate(call.GetType(), twinTarget, call.Method);
            }
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
            {
                return value;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (Cloned(type))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
