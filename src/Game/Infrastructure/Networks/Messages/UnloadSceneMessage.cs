using Mirror;

namespace Game.Infrastructure.Networks.Messages
{
    public struct UnloadSceneMessage : NetworkMessage
    {
        public string sceneName;
    }
}
