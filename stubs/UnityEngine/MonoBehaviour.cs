// Stands in for UnityEngine.MonoBehaviour: the base of the game's scripts, with coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = null;
            for (System.Type t = GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            // A name with no matching method ends in an exception here, unlike Unity, which logs
            // an error and starts nothing.
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Coroutine.running)
                if (c.owner == this && c.methodName == methodName)
                    c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutine.running)
                if (c.owner == this)
                    c.done = true;
        }
    }
}
