// Stand-in for UniTask's PlayerLoopTiming: which pass of the frame loop a wait is checked in.
namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        /// <summary>Checked at each Engine.FixedStepped.</summary>
        FixedUpdate,
        /// <summary>Checked at each Engine.Updating.</summary>
        Update
    }
}
