// Stand-in for Unity's Renderer and MeshRenderer: enabled state, materials, property blocks and bounds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private List<Material> _materials = new List<Material>();

        private readonly MaterialPropertyBlock _propertyBlock = new MaterialPropertyBlock();

        // Materials this renderer has already copied for itself (through material/materials).
        private readonly HashSet<Material> _instances = new HashSet<Material>();

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Material sharedMaterial
        {
            get => _materials.Count > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Count == 0)
                    _materials.Add(value);
                else
                    _materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => _materials.ToArray();
            set => _materials = new List<Material>(value ?? new Material[0]);
        }

        /// <summary>
        /// The first material as this renderer's own copy: the first read replaces the shared
        /// material with a copy, so changes never reach other renderers.
        /// </summary>
        public Material material => _materials.Count > 0 ? Instance(0) : null;

        /// <summary>Every material as this renderer's own copy, in a new array each read.</summary>
        public Material[] materials
        {
            get
            {
                var result = new Material[_materials.Count];

                for (int i = 0; i < result.Length; i++)
                    result[i] = Instance(i);

                return result;
            }
        }

        /// <summary>
        /// World-space box around the mesh of the MeshFilter on this object, or an empty box at the
        /// object's position when there is none.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;

                if (mesh == null)
                    return new Bounds(transform.position, Vector3.zero);

                Bounds local = mesh.bounds;
                var world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);

                for (int corner = 0; corner < 8; corner++)
                {
                    var point = new Vector3(
                        (corner & 1) == 0 ? local.min.x : local.max.x,
                        (corner & 2) == 0 ? local.min.y : local.max.y,
                        (corner & 4) == 0 ? local.min.z : local.max.z);
                    world.Encapsulate(transform.TransformPoint(point));
                }

                return world;
            }
        }

        /// <summary>Fills the block with this renderer's overrides, replacing what it held.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) =>
            properties.Properties.CopyFrom(_propertyBlock.Properties);

        /// <summary>Keeps a copy of the block's values as this renderer's overrides; null clears them.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
                _propertyBlock.Clear();
            else
                _propertyBlock.Properties.CopyFrom(properties.Properties);
        }

        private Material Instance(int index)
        {
            Material shared = _materials[index];

            if (shared == null || _instances.Contains(shared))
                return shared;

            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            _instances.Add(copy);
            _materials[index] = copy;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
