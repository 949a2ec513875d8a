// Stand-in for UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager: named virtual axes that input
// widgets register and update, and that the host or a test sets with SetAxis. ResetAll() forgets every axis.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public class VirtualAxis
        {
            public string name { get; private set; }
            float value;

            public VirtualAxis(string name) { this.name = name; }
            public void Update(float value) { this.value = value; }
            public float GetValue { get { return value; } }
        }

        // A newer registration under a taken name takes the name over.
        public static void RegisterVirtualAxis(VirtualAxis axis) { axes[axis.name] = axis; }
        public static void UnRegisterVirtualAxis(string name) { axes.Remove(name); }
        public static bool AxisExists(string name) { return axes.ContainsKey(name); }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out VirtualAxis a) ? a.GetValue : 0f; }

        // The host or a test puts a value in an axis; an axis that nothing registered yet is made and registered.
        public static void SetAxis(string name, float value)
        {
            if (!axes.TryGetValue(name, out VirtualAxis a)) RegisterVirtualAxis(a = new VirtualAxis(name));
            a.Update(value);
        }

        public static void ResetAll() { axes.Clear(); }
    }
}
