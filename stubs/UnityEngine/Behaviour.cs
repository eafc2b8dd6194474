// Stands in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool live;
        internal bool started;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                    return;
                enabledField = value;
                if (value)
                    gameObject.UpdateState();
                else if (live)
                    Disable();
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy && !gameObject.IsPrefab; } }

        internal void Disable()
        {
            live = false;
            Send("OnDisable");
        }
    }
}
