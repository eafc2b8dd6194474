// Stands in for Unity Standard Assets' CrossPlatformInputManager: a registry of virtual axes by name.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public static bool AxisExists(string name)
        {
            return axes.ContainsKey(name);
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            // In this stub, a second axis with the same name replaces the first. Unity's asset
            // logs an error and keeps the first.
            axes[axis.name] = axis;
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            axes.Remove(name);
        }

        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValue : 0f;
        }

        public class VirtualAxis
        {
            public string name { get; private set; }
            public float GetValue { get; private set; }

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Update(float value)
            {
                GetValue = value;
            }

            public void Remove()
            {
                UnRegisterVirtualAxis(name);
            }
        }
    }
}
