    /*
     * Registers the services that last for the whole session: four are created here, and the audio
     * service comes from the inspector.
     */
    using Game.Infrastructure.Core.Input;
    using Game.Infrastructure.Core.Lobby.SkinCustomization;
    using Game.Infrastructure.Core.Services.Audio;
    using Game.Infrastructure.Core.Services.Settings;
    using Game.Infrastructure.Injection;
    using Game.Infrastructure.Steamworks;
    using UnityEngine;

namespace Game.Infrastructure.Installers
{
    public class ProjectInstaller : MonoInstaller
    {
        [SerializeField] private AudioService _audioService;

        public override void InstallBindings()
        {
            Container.Register<ISkinCustomizationService>(new SkinCustomizationService());
            Container.Register<ILobby>(new SteamLobby());
            Container.Register<IInputSystem>(new InputSystem());
            var settingsService = new SettingsService();
            // Loading before registration means any consumer that gets ISettingsService sees the
            // loaded values.
            settingsService.Load();
            Container.Register<ISettingsService>(settingsService);
            Container.Register<IAudioService>(_audioService);
        }
    }
}
