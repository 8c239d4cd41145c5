using System.Collections.Generic;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Services;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using ParticleSystem = UnityEngine.ParticleSystem;

namespace Game.Infrastructure.Networks
{
    /// <summary>
    /// Visibility rule: GlobalObject and DontDestroyOnLoad objects go to everyone, same-scene
    /// objects are shared, and the main world scenes ("Game", "Additive") see each other.
    /// </summary>
    [DisallowMultipleComponent]
    public class CustomSceneInterestManagement : InterestManagement
    {
        private readonly Dictionary<Scene, HashSet<NetworkIdentity>> _sceneObjects = new();
        private readonly Dictionary<NetworkIdentity, Scene> _lastObjectScene = new();
        private readonly HashSet<Scene> _dirtyScenes = new();

        private const string DontDestroyOnLoadSceneName = "DontDestroyOnLoad";

        // Checks whether an object should be visible to a given connection (observer).
        public override bool OnCheckObserver(NetworkIdentity identity, NetworkConnectionToClient newObserver)
        {
            // A connection without a player object has no scene, so this check shows it nothing,
            // GlobalObject included.
            if (newObserver.identity == null)
                return false;
            
            if (identity.GetComponent<GlobalObject>() != null)
                return true;
            
            Scene objectScene = identity.gameObject.scene;
            Scene observerScene = newObserver.identity.gameObject.scene;

            // If for some reason both scenes are the same, just show it (just in case).
            if (objectScene == observerScene)
                return true;

            // if the object is not in a gameplay scene (DontDestroyOnLoad), show it to everyone.
            if (objectScene.name == DontDestroyOnLoadSceneName)
                return true;

            // show objects in a main world scene to observers that are also in a main world scene.
            if (IsMainWorldScene(objectScene.name) && IsMainWorldScene(observerScene.name))
                return true;

            // Super duper default fallback if none of these conditions are met, we don't show the object.
            return false;
        }

        // Rebuild observers list when the object changes its visibility/location.
        public override void OnRebuildObservers(NetworkIdentity identity, HashSet<NetworkConnectionToClient> newObservers) {
            // Unlike OnCheckObserver, every authenticated connection gets a GlobalObject here,
            // even one without a player object yet.
            if (identity.GetComponent<GlobalObject>() != null) {
                foreach (var conn in NetworkServer.connections.Values) {
                    if (conn != null && conn.isAuthenticated) newObservers.Add(conn);
                }
                return;
            }
            
            Scene objScene = identity.gameObject.scene;
            string objSceneName = objScene.name;

            bool isGlobal = objSceneName == DontDestroyOnLoadSceneName;
            bool isGameplay = !isGlobal && IsMainWorldScene(objSceneName);

            foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values) {
                // Skips unauthenticated connections and connections with no player object, since
                // their scene can't be read.
                if (conn is not { isAuthenticated: true } || conn.identity == null)
                    continue;

                Scene observerScene = conn.identity.gameObject.scene;

                if (isGlobal || objScene == observerScene) {
                    newObservers.Add(conn);
                }
                else if (isGameplay && IsMainWorldScene(observerScene.name)) {
                    newObservers.Add(conn);
                }
            }
        }

        #region Host Visibility Override

        // toggles the object's renderers, lights, effects and audio on the host.
        [ServerCallback]
        public override void SetHostVisibility(NetworkIdentity identity, bool visible)
        {
            if (!NetworkServer.active) return;

            foreach (Renderer rend in identity.GetComponentsInChildren<Renderer>())
                rend.enabled = visible;
            
            // Canvas and Terrain are not Renderers, so they need their own toggles.
            foreach (Canvas canvas in identity.GetComponentsInChildren<Canvas>())
                canvas.enabled = visible;
            
            foreach (Light light in identity.GetComponentsInChildren<Light>())
                light.enabled = visible;

            foreach (Terrain terrain in identity.GetComponentsInChildren<Terrain>()) {
                terrain.drawHeightmap = visible;
                terrain.drawTreesAndFoliage = visible;
            }

            foreach (ParticleSystem ps in identity.GetComponentsInChildren<ParticleSystem>()) {
                // EmissionModule is a struct that forwards to the particle system, so setting
                // enabled on the local copy still applies.
                var emission = ps.emission;
                emission.enabled = visible;
            }
            
            // Player objects keep their AudioSources enabled while hidden. Every other object is
            // muted along with its visuals.
            if (identity.GetComponent<SteamPlayer>() == null) {
                foreach (AudioSource source in identity.GetComponentsInChildren<AudioSource>()) {
                    source.enabled = visible;
                }
            }
        }

        #endregion
        
        #region Scene World Mapping (Optimization)

        /// <summary>
        /// Called when an object is spawned on the server. We register it in our scene mapping.
        /// </summary>
        [ServerCallback]
        public override void OnSpawned(NetworkIdentity identity)
        {
            if (!NetworkServer.active) return;

            Scene scene = identity.gameObject.scene;
            
            // track the last scene for object: For LateUpdate to compare if the object has moved since last frame.
            _lastObjectScene[identity] = scene;
            
            // add to my scene dictionary
            if (!_sceneObjects.TryGetValue(scene, out var objects)) {
                objects = new HashSet<NetworkIdentity>();
                _sceneObjects.Add(scene, objects);
            }
            
            objects.Add(identity); // add in place if it was created.
        }

        /// <summary>
        /// Called when an object is destroyed. We remove it from our scene mapping.
        /// </summary>
        [ServerCallback]
        public override void OnDestroyed(NetworkIdentity identity)
        {
            if (!NetworkServer.active) return;
            
            if (_lastObjectScene.TryGetValue(identity, out Scene lastScene)) {
                _lastObjectScene.Remove(identity);
                
                // remove from my scene dictionary
                if (_sceneObjects.TryGetValue(lastScene, out var objects) && objects.Remove(identity))
                    _dirtyScenes.Add(lastScene); // mark the object's last scene as dirty for rebuilding
            }
        }

        /// <summary>
        /// LateUpdate: We update the scene mapping _ONLY FOR OBJECTS WHO CHANGED_ and check if their scene changed or not to optimize performance (& reduce CPU spikes).
        /// </summary>
        [ServerCallback]
        private void LateUpdate()
        {
            if (!NetworkServer.active) return;

            // update all possibly spawned objects.
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values)
            {
                if (_lastObjectScene.TryGetValue(identity, out Scene lastScene))
                {
                    Scene currentScene = identity.gameObject.scene;
                    
                    // scene changes? we update scene and make the last and new ones as dirty so we rebuild.
                    if (currentScene != lastScene)
                    {
                        // Both scenes must be rebuilt. Example: a player moving from "Game" to a
                        // non-world scene X drops out as observer of "Game" objects when "Game"
                        // rebuilds, and X's objects gain it when X rebuilds.
                        _dirtyScenes.Add(lastScene);
                        _dirtyScenes.Add(currentScene);

                        // The main world scenes see each other, so a move into or out of one
                        // rebuilds them all.
                        if (IsMainWorldScene(lastScene.name) || IsMainWorldScene(currentScene.name))
                            foreach (Scene scene in _sceneObjects.Keys)
                                if (IsMainWorldScene(scene.name)) _dirtyScenes.Add(scene);
                        
                        // remove the object from the old scene.
                        if (_sceneObjects.TryGetValue(lastScene, out var oldObjects))
                            oldObjects.Remove(identity);
                        
                        // track the new scene update.
                        _lastObjectScene[identity] = currentScene;
                        if (!_sceneObjects.TryGetValue(currentScene, out var newObjects))
                        {
                            newObjects = new HashSet<NetworkIdentity>();
                            _sceneObjects.Add(currentScene, newObjects);
                        }
                        
                        newObjects.Add(identity);
                    }
                }
            }

            // rebuild the observers of all objects in the scenes that were marked as dirty.
            foreach (Scene scene in _dirtyScenes)
                RebuildSceneObservers(scene);
            
            // Cleared only after the loop, because a HashSet can't be modified while it is being
            // enumerated.
            _dirtyScenes.Clear();
        }

        /// <summary>
        /// A simple rebuild observers helper function for scene based-management.
        /// </summary>
        /// <param name="scene"> The scene to rebuild the observers on. </param>
        private void RebuildSceneObservers(Scene scene)
        {
            if (!_sceneObjects.TryGetValue(scene, out HashSet<NetworkIdentity> objects)) return;
            
            // Unity's overloaded != also skips objects that have been destroyed.
            foreach (NetworkIdentity obj in objects)
                if (obj != null) NetworkServer.RebuildObservers(obj, false);
        }
        
        // we hardcode this because only these scenes are considered the gameplay, we don't care (CPU wise) about other scenes' communication.
        private bool IsMainWorldScene(string sceneName) => sceneName == "Game" || sceneName == "Additive";

        #endregion
    }
}
