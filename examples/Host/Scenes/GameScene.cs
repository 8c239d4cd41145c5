using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// The Game scene: the crew's services, the ship and what the players use. Each part is built
    /// in its own file.
    /// </summary>
    public static partial class GameScene
    {
        /// <summary>The scene's UI canvas, which every part's views go under.</summary>
        internal static Transform Canvas { get; private set; }

        public static void Build()
        {
            Canvas = Host.Build.Add<Canvas>("Canvas", null).transform;
            // The ship's lever comes before the quota service, so on a lost quota the quota's switch-off
            // follows the game state's switch-on.
            BuildShip();
            BuildServices();
            BuildSpace();
            BuildUi();
            BuildItems();
            BuildStationEntrance();
            BuildShop();
        }

        static partial void BuildServices();
        static partial void BuildSpace();
        static partial void BuildUi();
        static partial void BuildItems();
        static partial void BuildShip();
        static partial void BuildStationEntrance();
        static partial void BuildShop();
    }
}
