using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// An executable block of code that merely runs some action.
    /// </summary>
    public abstract class CodeBlock : MonoBehaviour, ICodeBlock
    {
        [TextArea]
        [SerializeField] private string _comment;
        
        /// <summary>
        /// Executes the action in this code block.
        /// </summary>
        public abstract UniTask ExecuteAsync();

        /// <summary>
        /// Creates a new code block.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Create<T>() where T : CodeBlock
        {
            // Each block gets its own new GameObject; its caller is responsible for placing and
            // destroying it.
            var obj = new GameObject("Block");
            return obj.AddComponent<T>();
        }

        /// <summary>
        /// Executes this block without any await behaviour.
        /// </summary>
        public void Run()
        {
            ExecuteAsync();
        }

        protected virtual void Reset()
        {
            // Sets the default name when the component is added in the editor, for example
            // "WaitBlock" becomes "Wait".
            name = GetType().Name.Replace("Block", "");
        }
    }

    public class CodeBlockBatch : MonoBehaviour
    {
        [SerializeField] private ConditionChecker[] _conditions;
        [SerializeField] private CodeBlock[] _blocks;
        
        /// <summary>
        /// async void: the caller cannot await it, and blocks run in order only when all conditions
        /// pass.
        /// </summary>
        public async void Execute()
        {
            if (!_conditions.All()) return;

            foreach (var block in _blocks)
            {
                await block.ExecuteAsync();
            }
        }
    }
    
    /// <summary>
    /// A code block which executes conditionally.
    /// </summary>
    [AddComponentMenu("ELNERA/CodeBlock/ConditionalCodeBlock")]
    public class ConditionalCodeBlock : CodeBlock
    {
        [SerializeField] private ConditionChecker[] _conditions;
        [SerializeField] private CodeBlock[] _blocks;
        
        public override async UniTask ExecuteAsync()
        {
            // When any condition fails, none of the blocks run and the task completes immediately.
            if (!_conditions.All()) return;

            foreach (var block in _blocks)
            {
                await block.ExecuteAsync();
            }
        }
    }
}
