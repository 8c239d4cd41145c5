// Stand-in for Unity UI's LayoutRebuilder: nothing is laid out here, so a rebuild does nothing.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
