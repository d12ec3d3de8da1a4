// Stand-in for UniTask's PlayerLoopTiming: where in the frame a wait is checked. The stand-in checks
// every wait on the engine's main loop whatever the timing.
namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Initialization, EarlyUpdate, FixedUpdate, PreUpdate, Update, PreLateUpdate, PostLateUpdate, TimeUpdate
    }
}
