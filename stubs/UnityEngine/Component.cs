// Stands in for UnityEngine.Component: what sits on a GameObject, and how a message reaches it.
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public bool CompareTag(string tag) { return go.CompareTag(tag); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        // Calls the message if this component's class declares it; an exception is logged, as Unity does.
        internal void Send(string message, object arg = null)
        {
            MethodInfo m = GameObject.FindMessage(GetType(), message);
            if (m == null)
                return;
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal void DestroyNow()
        {
            if (this is Behaviour b && b.live)
                b.Disable();
            if (this is MonoBehaviour m)
                m.StopAllCoroutines();
            if (awoken)
                Send("OnDestroy");
            destroyed = true;
            go.components.Remove(this);
        }
    }
}
