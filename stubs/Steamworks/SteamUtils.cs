// Stand-in for Steamworks' SteamUtils image access; there are no images (avatars) here.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) => false;
    }
}
