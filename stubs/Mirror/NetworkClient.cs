// Stand-in for Mirror's NetworkClient.
namespace Mirror
{
    public static class NetworkClient
    {
        public static bool active;
    }
}
