/*
 * Empty marker interface that every service interface here extends, including those fetched
 * through ServiceLocator.G.Get.
 */
namespace Game.Infrastructure.Injection.ServiceLocator
{
    public interface IService
    {
    }
}
