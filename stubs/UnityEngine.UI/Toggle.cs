// Stands in for UnityEngine.UI.Toggle: isOn, which raises onValueChanged with the new value when it changes,
// and its group.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup toggleGroup;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup = value;
                // A null group throws and the old group keeps this toggle, unlike Unity, which
                // accepts null and unregisters.
                value.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value || (!value && toggleGroup != null))
                    return;
                on = value;
                if (on && toggleGroup != null)
                    foreach (Toggle other in toggleGroup.toggles)
                        if (other != this && other.on)
                        {
                            other.on = false;
                            other.onValueChanged.Invoke(false);
                        }
                onValueChanged.Invoke(on);
            }
        }
    }
}
