/*
 * On server start, creates each configured prefab at each of its spawn points, moves it into this
 * object's scene and spawns it over the network. In the editor it draws a green preview of the
 * same layout. The preview recurses into prefabs that carry their own spawner, placing their
 * entries relative to the parent's spawn pose.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Infrastructure.Core.Space.SpaceStation
{
    public class NetworkObjectSpawner : NetworkBehaviour
    {
        /// <summary>
        /// Each entry pairs a Prefab with its SpawnPoints, whose position and rotation set each
        /// instance's pose.
        /// </summary>
        [SerializeField] private List<NetworkSpawnData> _objectsToSpawn = new();

        /// <summary>
        /// Runs only on the server, and clients receive the objects through NetworkServer.Spawn.
        /// </summary>
        public override void OnStartServer()
        {
            SpawnNetworkedObjects();
        }

        private void SpawnNetworkedObjects()
        {
            // Support for nested prefabs
            foreach (var spawnData in _objectsToSpawn)
            {
                foreach (var spawnPoint in spawnData.SpawnPoints)
                {
                    var instance = Instantiate(spawnData.Prefab, spawnPoint.position, spawnPoint.rotation);
                    // The instance is moved so it shares this spawner's scene rather than staying
                    // in whatever scene is active.
                    SceneManager.MoveGameObjectToScene(instance, gameObject.scene);
                    NetworkServer.Spawn(instance);
                }
            }
        }

        private void OnDrawGizmos()
        {
            foreach (var spawnData in _objectsToSpawn)
            {
                // Null prefabs and spawn points are skipped so a partly filled list still draws.
                if (spawnData.Prefab == null) continue;
                
                foreach (var spawnPoint in spawnData.SpawnPoints)
                {
                    if (spawnPoint == null) continue;
                    
                    DrawNestedGizmos(spawnData.Prefab, spawnPoint.position, spawnPoint.rotation, 0);
                }
            }
        }

        private void DrawNestedGizmos(GameObject prefab, Vector3 worldPosition, Quaternion worldRotation, int depth)
        {
            // Caps recursion at depth 20, so a prefab whose spawner refers back to itself cannot
            // recurse without end.
            if (depth > 20) return; 

            Gizmos.color = new Color(0.2f, 1f, 0.2f, 0.6f); 
            var meshFilters = prefab.GetComponentsInChildren<MeshFilter>();
            
            if (meshFilters.Length > 0)
            {
                var originalMatrix = Gizmos.matrix;
                
                // Places the prefab root at the spawn pose, using the root's own scale.
                var baseMatrix = Matrix4x4.TRS(worldPosition, worldRotation, prefab.transform.localScale);

                foreach (var mf in meshFilters)
                {
                    if (mf.sharedMesh == null) continue;

                    // Gives each mesh's transform relative to the prefab root; a child one unit
                    // above the root yields a (0,1,0) offset, which baseMatrix then carries to the
                    // spawn point.
                    var localPrefabMatrix = prefab.transform.worldToLocalMatrix * mf.transform.localToWorldMatrix;

                    Gizmos.matrix = baseMatrix * localPrefabMatrix;
                    // The matrix already holds the full pose, so the mesh is drawn at identity.
                    Gizmos.DrawMesh(mf.sharedMesh, Vector3.zero, Quaternion.identity, Vector3.one);
                }
                
                // Restored so later gizmos are not drawn in the last mesh's space.
                Gizmos.matrix = originalMatrix;
            }
            else
            {
                // A prefab with no meshes is shown as a 0.2-radius sphere.
                Gizmos.DrawSphere(worldPosition, 0.2f);
            }
            
            if (prefab.TryGetComponent(out NetworkObjectSpawner nestedSpawner))
            {
                // A private field of another instance of this class is readable here.
                foreach (var nestedSpawnData in nestedSpawner._objectsToSpawn)
                {
                    if (nestedSpawnData.Prefab == null) continue;

                    foreach (var nestedSpawnPoint in nestedSpawnData.SpawnPoints)
                    {
                        if (nestedSpawnPoint == null) continue;

                        // The nested point is expressed relative to the nested spawner's root,
                        // then re-applied to the current pose. For example, a point 2 units
                        // forward, under a parent spawned at (10,0,0) and turned 90° about Y,
                        // lands at (12,0,0).
                        var localNestedPos = nestedSpawner.transform.InverseTransformPoint(nestedSpawnPoint.position);
                        var localNestedRot = Quaternion.Inverse(nestedSpawner.transform.rotation) * nestedSpawnPoint.rotation;
                        
                        var finalNestedPos = worldPosition + (worldRotation * localNestedPos);
                        var finalNestedRot = worldRotation * localNestedRot;

                        DrawNestedGizmos(nestedSpawnData.Prefab, finalNestedPos, finalNestedRot, depth + 1);
                    }
                }
            }
        }
    }
}
