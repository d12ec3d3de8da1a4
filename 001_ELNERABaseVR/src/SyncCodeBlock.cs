using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A synchronous code block which can be executed on its own.
    /// </summary>
    public abstract class SyncCodeBlock : CodeBlock
    {
        protected abstract void Execute();
        /// <summary>
        /// Completes synchronously once Execute returns.
        /// </summary>
        public override async UniTask ExecuteAsync()
        {
            Execute();
        }
    }

    /// <summary>
    /// A code block which simply invokes an action.
    /// </summary>
    [AddComponentMenu("ELNERA/CodeBlock/UnityEventCodeBlock")]
    public class UnityEventCodeBlock : SyncCodeBlock
    {
        [SerializeField] private UnityEngine.Events.UnityEvent _action;

        protected override void Execute()
        {
            // Runs every listener that was set up in the inspector.
            _action.Invoke();
        }
    }
}
