/*
 * An editor context-menu tool that adds one trigger BoxCollider covering the combined bounds of
 * every renderer on this object and its children.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    public class RoomColliderBuilder : MonoBehaviour
    {
        [ContextMenu("Generate Simple Bounding Box")]
        private void GenerateBoxFromMeshes()
        {
            var renderers = GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0) return;

            // Starting from the first renderer's bounds, not a default Bounds, keeps the world
            // origin from being pulled into the box.
            var bounds = renderers[0].bounds;
            foreach (var render in renderers)
            {
                bounds.Encapsulate(render.bounds);
            }

            var box = gameObject.AddComponent<BoxCollider>();
            // Renderer bounds are in world space, so the center is converted into this object's
            // local space.
            box.center = transform.InverseTransformPoint(bounds.center);
            box.size = bounds.size;
            box.isTrigger = true;
        }
    }
}
