// Stand-in for Unity's Terrain: records whether the heightmap and trees are drawn.
namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        [SerializeField] private bool _drawHeightmap = true;
        [SerializeField] private bool _drawTreesAndFoliage = true;

        public bool drawHeightmap
        {
            get => _drawHeightmap;
            set => _drawHeightmap = value;
        }

        public bool drawTreesAndFoliage
        {
            get => _drawTreesAndFoliage;
            set => _drawTreesAndFoliage = value;
        }
    }
}
