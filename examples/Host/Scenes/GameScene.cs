using System.Collections.Generic;
using Game.Infrastructure.Injection;

namespace Host.Scenes
{
    /// <summary>The Game scene: the ship, the crew's services and what the players use.</summary>
    public static class GameScene
    {
        public static void Build()
        {
            Host.Build.Add<SceneContext>("SceneContext", null, ("_installers", new List<MonoInstaller>()));
        }
    }
}
