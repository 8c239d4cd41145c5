// Stand-in for Unity's art assets: blank placeholders that only carry a name.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }
}
