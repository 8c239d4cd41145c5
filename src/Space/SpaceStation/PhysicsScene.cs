/*
 * On the server, steps the physics scene of the scene named "GenerationTest" once per fixed update
 * by the fixed timestep.
 */
using Game.Infrastructure.Networks;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Infrastructure.Core.Space.SpaceStation
{
    public class PhysicsScene : NetworkBehaviour
    {
        public Scene _scene;
        private UnityEngine.PhysicsScene _physicsScene;
        
        private void Start()
        {
            _scene = SceneManager.GetSceneByName("GenerationTest");
            // Looked up once at Start, so the scene must already be loaded by then to be found.
            _physicsScene = _scene.GetPhysicsScene();
        }
        
        [ServerCallback]
        private void FixedUpdate()
        {
            if (!NetworkServer.active)
                return;
            
            if (_physicsScene.IsValid())
                _physicsScene.Simulate(Time.fixedDeltaTime);
        }
    }
}
