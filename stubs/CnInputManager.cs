// Stand-in for the CnControls virtual joystick: the host sets the axes that the player's on-screen sticks would.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0f;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        internal static void Clear() => axes.Clear();
    }
}
