/*
 * Chewing gum item. GumData stores whether the gum is stuck and where, as a parent network id plus
 * a position and rotation split into plain floats for JSON. On the server, the collision action
 * freezes the gum at the contact point and parents it to the object it hit. It records a local
 * pose if that object has a NetworkIdentity, and a world pose otherwise. Interacting sets the
 * state back to Default. GumVisuals applies the same freeze and pose on clients.
 */
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Player;
using Mirror;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Gum
{
    [Serializable]
    public class GumData : ItemStateData
    {
        public GumState State;

        /// <summary>
        /// A value of zero means there is no networked parent, and Position and Rotation then hold
        /// world values; otherwise they are local to that parent.
        /// </summary>
        public uint ParentNetId;
        public float Px, Py, Pz;
        public float Rx, Ry, Rz, Rw;

        /// <summary>
        /// These properties are excluded from JSON, so only the float fields are written; the
        /// properties just pack and unpack them.
        /// </summary>
        [JsonIgnore]
        public Vector3 Position
        {
            get => new(Px, Py, Pz);
            set { Px = value.x; Py = value.y; Pz = value.z; }
        }

        [JsonIgnore]
        public Quaternion Rotation
        {
            get => new(Rx, Ry, Rz, Rw);
            set { Rx = value.x; Ry = value.y; Rz = value.z; Rw = value.w; }
        }
    }

    [Serializable]
    public class GumInteractAction : ItemInteractAction
    {
        public override byte[] OnInteractHandler(SteamPlayer player, WorldItem item)
        {
            var itemStateData = ItemStateData.Deserialize<GumData>(item.State);
            // Only the state changes here; the stored parent and pose are kept.
            itemStateData.State = GumState.Default;
            return itemStateData.Serialize();
        }
    }

    [Serializable]
    public class GumStickOnCollisionAction : ItemCollideAction
    {
        [SerializeField] private float _minCollisionVelocity = 1f;

        public override byte[] OnCollisionEnterHandler(Collision collision, WorldItem item)
        {
            var rb = item.GetComponent<Rigidbody>();
            // After sticking, the body is kinematic, so this check stops later contacts from
            // moving the gum again.
            if (rb != null && rb.isKinematic)
                return item.State;

            if (collision.relativeVelocity.magnitude < _minCollisionVelocity)
                return item.State;

            // This runs before the state is built because the recorded pose is read from the
            // transform after it has been moved and parented.
            StickToSurface(collision, item);

            var stickData = ItemStateData.Deserialize<GumData>(item.State);
            stickData.State = GumState.Stuck;

            var identity = collision.gameObject.GetComponent<NetworkIdentity>();

            // Example: hitting a networked object records its netId and the gum's local pose under
            // it, while hitting an object without a NetworkIdentity records 0 and the world pose.
            if (identity != null)
            {
                stickData.ParentNetId = identity.netId;
                stickData.Position = item.transform.localPosition;
                stickData.Rotation = item.transform.localRotation;
            }
            else
            {
                stickData.ParentNetId = 0;
                stickData.Position = item.transform.position;
                stickData.Rotation = item.transform.rotation;
            }

            return stickData.Serialize();
        }

        private void StickToSurface(Collision collision, WorldItem item)
        {
            var rb = item.GetComponent<Rigidbody>();

            if (rb != null)
            {
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.isKinematic = true;
                rb.useGravity = false;
            }

            if (item.Collider != null)
                item.Collider.isTrigger = true;

            item.transform.position = collision.contacts[0].point + collision.contacts[0].normal * 0.01f;
            // Turns the gum's up axis toward the surface normal.
            item.transform.rotation = Quaternion.FromToRotation(Vector3.up, collision.contacts[0].normal);

            // SetParent keeps the world pose, so from here the gum follows the object it hit.
            item.transform.SetParent(collision.transform);
        }
    }

    public class GumVisuals : ItemVisuals
    {
        [SerializeField] private GameObject _defaultModel;
        [SerializeField] private GameObject _stuckModel;

        public override void UpdateData(byte[] data)
        {
            var gumData = ItemStateData.Deserialize<GumData>(data);
            bool isStuck = gumData.State == GumState.Stuck;

            _defaultModel.SetActive(!isStuck);
            _stuckModel.SetActive(isStuck);

            if (isStuck)
            {
                var worldItem = GetComponentInParent<WorldItem>();
                if (worldItem == null) return;

                var rb = worldItem.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.linearVelocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                    rb.isKinematic = true;
                    rb.useGravity = false;
                    rb.interpolation = RigidbodyInterpolation.None;
                }

                if (worldItem.Collider != null)
                    worldItem.Collider.isTrigger = true;

                var netTransform = worldItem.GetComponent<NetworkTransformUnreliable>();
                // This is disabled so that synced transform updates do not override the pose set
                // below.
                if (netTransform != null)
                    netTransform.enabled = false;

                if (gumData.ParentNetId != 0)
                {
                    // If the parent is not spawned on this client, the gum's parent and pose are
                    // left as they are.
                    if (NetworkClient.spawned.TryGetValue(gumData.ParentNetId, out var parentIdentity))
                    {
                        worldItem.transform.SetParent(parentIdentity.transform);
                        worldItem.transform.localPosition = gumData.Position;
                        worldItem.transform.localRotation = gumData.Rotation;
                    }
                }
                else
                {
                    worldItem.transform.SetParent(null);
                    worldItem.transform.position = gumData.Position;
                    worldItem.transform.rotation = gumData.Rotation;
                }
            }
        }
    }
}
