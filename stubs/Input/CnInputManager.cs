// Stand-in for CnControls' CnInputManager (the on-screen joystick and touch pad axes), plain: the host sets the axes.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        // 0 for an axis never set.
        public static float GetAxis(string axisName)
        {
            float value;
            return _axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        // Host-facing: what the joystick (Horizontal, Vertical) or touch pad (Horizontal_M, Vertical_M) reports.
        public static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }
    }
}
