// Stand-in for Mirror's NetworkServer.
namespace Mirror
{
    public static class NetworkServer
    {
        public static bool active;
    }
}
