/*
 * Spawns a networked prefab at the first contact point of a fast enough collision with an object
 * on an allowed layer. The prefab faces along the contact normal and is moved into the scene of
 * the object that was hit.
 */
using System;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base
{
    [Serializable]
    public class SpawnPrefabOnCollisionAction : ItemCollideAction
    {
        [SerializeField] private float _minCollisionVelocity = 3f;
        [SerializeField] private GameObject _prefab;

        [SerializeField] private float _offset = 0.01f;
        [SerializeField] private LayerMask _layerMask = -1;

        public override byte[] OnCollisionEnterHandler(Collision collision, WorldItem item)
        {
            if (_prefab == null || collision.relativeVelocity.magnitude < _minCollisionVelocity)
                return item.State;
            
            // Bit N of the mask stands for layer N; the default of -1 sets every bit, so any layer
            // passes.
            if ((_layerMask.value & (1 << collision.gameObject.layer)) == 0)
                return item.State;
            
            var contact = collision.GetContact(0);
            // The spawn point is pushed off the surface along the normal by _offset, so the object
            // does not sit exactly on the contact plane.
            Vector3 position = contact.point + contact.normal * _offset;

            Quaternion rotation = Quaternion.LookRotation(contact.normal); 

            Scene scene = collision.gameObject.scene;
            GameObject spawned = GameObject.Instantiate(_prefab, position, rotation);

            SceneManager.MoveGameObjectToScene(spawned, scene);
            NetworkServer.Spawn(spawned);

            return item.State;
        }
    }
}
