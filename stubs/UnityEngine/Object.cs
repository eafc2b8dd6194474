// Stands in for UnityEngine.Object: names, instance ids, Unity's null for destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal static readonly List<Object> destroyQueue = new List<Object>();

        string objectName;
        int instanceId = ++nextId;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceId; }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copy(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Copy(original, t => { t.position = position; t.rotation = rotation; });
        }

        public static void Destroy(Object obj)
        {
            if (obj && !destroyQueue.Contains(obj))
                destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return GameObject.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        // Copies a GameObject hierarchy (or the one a component sits on), remapping references that point inside it.
        static Object Copy(Object original, Action<Transform> place)
        {
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                Object plain = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, plain, typeof(Object), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                plain.name = original.name + "(Clone)";
                return plain;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneObjects(go, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, typeof(Component), map);
                else if (pair.Key is RectTransform)
                    CopyFields(pair.Key, pair.Value, typeof(Transform), map);
            copy.name = go.name + "(Clone)";
            if (place != null)
                place(copy.transform);
            copy.UpdateState();
            return (Object)map[original];
        }

        static GameObject CloneObjects(GameObject go, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(go.name);
            map[go] = copy;
            copy.active = go.activeSelf;
            copy.tag = go.tag;
            copy.layer = go.layer;
            foreach (Component c in go.components)
            {
                Component cc = c is RectTransform ? copy.SetTransform(new RectTransform()) : c is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = cc;
                if (c is Behaviour b)
                    ((Behaviour)cc).enabledField = b.enabledField;
            }
            Transform t = go.transform;
            copy.transform.localPositionField = t.localPositionField;
            copy.transform.localRotationField = t.localRotationField;
            copy.transform.localScaleField = t.localScaleField;
            if (parent != null)
                copy.transform.Link(parent);
            foreach (Transform child in t.children)
                CloneObjects(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>
        /// Copies every field of the class chain, private ones included, unlike Unity's
        /// Instantiate, which copies only serialized fields and leaves private fields without
        /// SerializeField at their initial values.
        /// </summary>
        static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map)
        {
            for (Type type = from.GetType(); type != stopAt && type != null && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (Copyable(value, f.FieldType))
                        f.SetValue(to, CopyValue(value, map));
                }
        }

        static bool Copyable(object value, Type fieldType)
        {
            if (value == null || value is Object || value is string || fieldType.IsValueType || value is Array)
                return true;
            Type t = value.GetType();
            return (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate) && !(value is IEnumerable);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (map.TryGetValue(value, out object mapped))
                return mapped;
            if (value is Object)
                return value;
            if (value is Array array)
            {
                Array a = (Array)array.Clone();
                for (int i = 0; i < a.Length; i++)
                    a.SetValue(CopyValue(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList list)
            {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    l.Add(CopyValue(item, map));
                return l;
            }
            Type type = value.GetType();
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[value] = copy;
            CopyFields(value, copy, typeof(object), map);
            return copy;
        }
    }
}
