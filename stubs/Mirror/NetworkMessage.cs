// Stand-in for Mirror's NetworkMessage marker and the scene message (and its operation) the server sends its clients.
namespace Mirror
{
    public interface NetworkMessage
    {
    }

    public struct SceneMessage : NetworkMessage
    {
        public string sceneName;
        public SceneOperation sceneOperation;
    }

    public enum SceneOperation
    {
        Normal,
        LoadAdditive
    }
}
