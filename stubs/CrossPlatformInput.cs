// Stand-in for the on-screen joystick of Unity's Standard Assets
// (UnityStandardAssets.CrossPlatformInput), which cannot be had here: each axis holds what the host set.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out var value) ? value : 0;

        public static void SetAxis(string name, float value) => axes[name] = value;
    }
}
