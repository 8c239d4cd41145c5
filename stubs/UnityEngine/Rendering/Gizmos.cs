// Stand-in for Unity's Gizmos: editor drawing, which does nothing here; colour and matrix are kept.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }
}
