// Stand-in for UnityEngine's LayerMask (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] _names = NewNames();

        static string[] NewNames()
        {
            var n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            return n;
        }

        /// <summary>
        /// Unity's LayerMask also exposes this mask as a value property; this stub reaches it only
        /// through the two int conversions.
        /// </summary>
        int _mask;

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int value) => new LayerMask { _mask = value };

        // Host-facing: names a layer (the project's user layers).
        public static void SetLayerName(int layer, string name)
        {
            if (layer >= 0 && layer < 32) _names[layer] = name;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (_names[i] != null && _names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
