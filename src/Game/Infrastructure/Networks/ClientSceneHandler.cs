using Mirror;
using UnityEngine.SceneManagement;

namespace Game.Infrastructure.Networks
{
    public class ClientSceneHandler : NetworkBehaviour
    {
        public override void OnStartClient()
        {
            // Registered when this object starts on a client, so unload messages are handled only
            // after it exists there.
            NetworkClient.RegisterHandler<UnloadSceneMessage>(msg =>
            {
                // The host manages its scenes on the server side, so it does not need to be told to unload.
                if (NetworkServer.active)
                    return;

                SceneManager.UnloadSceneAsync(msg.sceneName);
            });
        }
    }
}
