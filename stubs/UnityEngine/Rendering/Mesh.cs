// Stand-in for Unity's Mesh and MeshFilter: a mesh is only its local bounds.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] private Bounds _bounds;

        public Bounds bounds
        {
            get => _bounds;
            set => _bounds = value;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get => _sharedMesh;
            set => _sharedMesh = value;
        }
    }
}
