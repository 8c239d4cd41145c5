// Stand-in for Unity's PhysicsScene: a handle on one physics world, from scene.GetPhysicsScene().
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public struct PhysicsScene
    {
        internal PhysicsWorld World;

        internal PhysicsScene(PhysicsWorld world)
        {
            World = world;
        }

        public bool IsValid() => World != null && World.IsAlive;

        /// <summary>Steps this world by hand: moves its bodies and sends its collision and trigger messages.</summary>
        public void Simulate(float step)
        {
            if (IsValid())
                World.Step(step);
        }

        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            if (IsValid())
                return World.Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

            hitInfo = default;
            return false;
        }

        public int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            Fill(IsValid() ? World.Overlap(Shape.Sphere(position, radius), layerMask, queryTriggerInteraction) : null, results);

        public int OverlapBox(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            Fill(IsValid() ? World.Overlap(Shape.Box(center, orientation, halfExtents), layerMask, queryTriggerInteraction) : null, results);

        /// <summary>Copies what fits into the caller's buffer; the rest is dropped, as in Unity.</summary>
        private static int Fill(List<Collider> found, Collider[] results)
        {
            if (found == null)
                return 0;

            int count = Mathf.Min(found.Count, results.Length);

            for (int i = 0; i < count; i++)
                results[i] = found[i];

            return count;
        }
    }

    public static class PhysicsSceneExtensions
    {
        /// <summary>
        /// A scene loaded with LocalPhysicsMode.Physics3D has its own world; every other scene
        /// shares the default one. An invalid scene gives an invalid PhysicsScene.
        /// </summary>
        public static PhysicsScene GetPhysicsScene(this Scene scene)
        {
            if (!scene.IsValid())
                return default;

            return new PhysicsScene(scene.PhysicsMode == LocalPhysicsMode.Physics3D ? PhysicsWorld.ForScene(scene.Data) : PhysicsWorld.Default);
        }
    }
}
