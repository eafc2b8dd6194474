// Stands in for UnityEngine.Events.UnityEvent: runtime listeners only, which a copy made by Instantiate does not keep (as in Unity).
namespace UnityEngine.Events
{
    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) { calls += call; }
        public void Invoke() { calls?.Invoke(); }
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) { calls += call; }
        public void RemoveAllListeners() { calls = null; }
        public void Invoke(T0 arg0) { calls?.Invoke(arg0); }
    }
}
