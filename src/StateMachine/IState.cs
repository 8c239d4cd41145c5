/*
 * A state contract whose Enter, Exit and Tick default to doing nothing.
 */
namespace Game.Infrastructure.Core.StateMachine
{
    public interface IState
    {
        public void Enter() { }
        public void Exit() { }
        public void Tick() { }
    }
}
