/*
 * Service that gets and sets the skin choice as a single SkinData value.
 */
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Lobby.SkinCustomization
{
    public interface ISkinCustomizationService : IService
    {
        SkinData GetSkinData();
        void SetSkinData(SkinData skinData);
    }
}
