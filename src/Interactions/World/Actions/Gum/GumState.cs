/*
 * The two states a gum action uses: Default and Stuck.
 */
namespace Game.Infrastructure.Core.Interactions.World.Actions.Gum
{
    public enum GumState
    {
        Default,
        Stuck
    }
}
