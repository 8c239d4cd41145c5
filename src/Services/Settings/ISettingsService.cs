/*
 * Service exposing input, graphics and audio settings as three read-only properties.
 */
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Services.Settings
{
    public interface ISettingsService : IService
    {
        InputSettings Input { get; }
        GraphicsSettings Graphics { get; }
        AudioSettings Audio { get; }
    }
}
