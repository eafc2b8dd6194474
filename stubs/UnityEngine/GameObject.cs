// Stands in for UnityEngine.GameObject: active state, tag, layer, components and the messages they get.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal readonly List<Component> components = new List<Component>();
        Transform transformField;
        internal bool active = true;
        internal bool prefabRoot;
        internal bool dontDestroy;

        /// <summary>
        /// Any string is taken as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            SetTransform(new Transform());
            all.Add(this);
        }

        internal static IEnumerable<GameObject> SceneObjects { get { return all.Where(g => !g.IsPrefab && !g.destroyed).ToArray(); } }
        internal static List<GameObject> All { get { return all; } }
        internal bool IsPrefab { get { return transform.root.gameObject.prefabRoot; } }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return transformField; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            UpdateState();
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, unlike Unity's Find, which also takes a slash-separated
            // path down the hierarchy.
            return SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that was never defined gives an empty array here, unlike Unity, which throws
            // for it.
            return SceneObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(transform) ? transform : SetTransform((Transform)Activator.CreateInstance(type, true));
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            UpdateState();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        internal T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children)
                child.gameObject.Collect(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c)
                    return c;
            return default(T);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        // Puts a Transform (or RectTransform) in place of the current one, keeping its place in the hierarchy.
        internal Transform SetTransform(Transform t)
        {
            Transform old = transformField;
            transformField = t;
            t.go = this;
            if (old == null)
            {
                components.Insert(0, t);
                return t;
            }
            components[components.IndexOf(old)] = t;
            t.localPositionField = old.localPositionField;
            t.localRotationField = old.localRotationField;
            t.localScaleField = old.localScaleField;
            t.parentField = old.parentField;
            if (t.parentField != null)
                t.parentField.children[t.parentField.children.IndexOf(old)] = t;
            t.children.AddRange(old.children);
            foreach (Transform child in t.children)
                child.parentField = t;
            return t;
        }

        // Sends Awake/OnEnable or OnDisable so that every component here and below matches its active state.
        internal void UpdateState()
        {
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed || destroyed)
                    continue;
                if (activeInHierarchy && !IsPrefab)
                {
                    if (!c.awoken)
                    {
                        c.awoken = true;
                        c.Send("Awake");
                    }
                    if (c is Behaviour b && b.enabledField && !b.live && activeInHierarchy && !c.destroyed)
                    {
                        b.live = true;
                        b.Send("OnEnable");
                    }
                }
                else
                {
                    if (c is Behaviour b && b.live)
                        b.Disable();
                    if (c is MonoBehaviour m)
                        m.StopAllCoroutines();
                }
            }
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.UpdateState();
        }

        internal void SendMessageNamed(string method, object arg)
        {
            foreach (Component c in components.ToArray())
                if (!c.destroyed)
                    c.Send(method, arg);
        }

        internal static MethodInfo FindMessage(Type type, string method)
        {
            if (messages.TryGetValue((type, method), out MethodInfo m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
            return messages[(type, method)] = m;
        }

        // Destroys this object and everything below it, as the end of a frame does.
        internal void DestroyNow()
        {
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
                c.DestroyNow();
            destroyed = true;
            if (transform.parentField != null)
                transform.parentField.children.Remove(transform);
            all.Remove(this);
        }
    }
}
