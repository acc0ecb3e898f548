// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer and Material (plain, for running the scripts outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Texture mainTexture { get; set; }

        public Material() { }

        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public class Renderer : Component
    {
        Material _material;

        public bool enabled { get; set; } = true;

        // The renderer's own material, made on first use.
        public Material material
        {
            get => _material ?? (_material = new Material { name = gameObject.name + " (Instance)" });
            set => _material = value;
        }

        // Plain: the bounds of a collider on the same object, else a box of the object's scale.
        public Bounds bounds
        {
            get
            {
                var col = GetComponent<Collider>();
                if (col != null) return col.bounds;
                return Collider.WorldBox(transform, Vector3.zero, Vector3.one);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }
}
