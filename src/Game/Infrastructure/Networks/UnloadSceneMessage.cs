/*
 * Mirror message that StopGame broadcasts, telling clients to unload the named scene.
 */
using Mirror;

namespace Game.Infrastructure.Networks
{
    public struct UnloadSceneMessage : NetworkMessage
    {
        public string sceneName;
    }
}
