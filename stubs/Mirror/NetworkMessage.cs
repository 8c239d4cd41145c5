// Stand-in for Mirror's NetworkMessage marker and the scene message the server sends its clients.
namespace Mirror
{
    public interface NetworkMessage
    {
    }

    public struct SceneMessage : NetworkMessage
    {
        public string sceneName;
    }
}
