// Stand-in for Unity's Physics: queries on the default physics world, and gravity.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public static class Physics
    {
        /// <summary>Every layer but Ignore Raycast.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>Nothing to flush: the stand-in reads transforms as they are.</summary>
        public static void SyncTransforms()
        {
        }

        /// <summary>The colliders that overlap the capsule between the centres of its end spheres.</summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            PhysicsWorld.Default.Overlap(Shape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction).ToArray();
    }
}
