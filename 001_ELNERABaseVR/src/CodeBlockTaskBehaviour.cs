/*
 * Runs serialized lists of code blocks at each stage of a procedure task by overriding
 * TaskBehaviour's stage hooks. Each override first awaits the base hook, then awaits its blocks
 * one at a time in list order, so a block starts only after the previous one finishes. Six of the
 * lists are exposed through properties so CodeBlockBehaviourTemplate can replace them with
 * generated blocks.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class CodeBlockTaskBehaviour : TaskBehaviour
    {
        // Blocks
        [SerializeField] private List<CodeBlock> _onStart = new List<CodeBlock>();
        [SerializeField] private List<CodeBlock> _onExit = new List<CodeBlock>();
        [SerializeField] private List<CodeBlock> _onComplete = new List<CodeBlock>();
        [SerializeField] private List<CodeBlock> _onForward = new List<CodeBlock>();
        [SerializeField] private List<CodeBlock> _onBack = new List<CodeBlock>();
        [SerializeField] private List<CodeBlock> _onReset = new List<CodeBlock>();
        /// <summary>
        /// Run after forward completion; no property exposes it, so only serialized data fills it.
        /// </summary>
        [SerializeField] private List<CodeBlock> _onForwardComplete = new List<CodeBlock>();
        
        #region Properties
        /// <summary>
        /// Setters swap the list reference; whatever list was assigned is what later stages
        /// iterate.
        /// </summary>
        public List<CodeBlock> OnStartBlocks
        {
            get => _onStart;
            set => _onStart = value;
        }

        public List<CodeBlock> OnExitBlocks
        {
            get => _onExit;
            set => _onExit = value;
        }

        public List<CodeBlock> OnCompleteBlocks
        {
            get => _onComplete;
            set => _onComplete = value;
        }

        public List<CodeBlock> OnForwardBlocks
        {
            get => _onForward;
            set => _onForward = value;
        }

        public List<CodeBlock> OnBackBlocks
        {
            get => _onBack;
            set => _onBack = value;
        }
        
        public List<CodeBlock> OnResetBlocks
        {
            get => _onReset;
            set => _onReset = value;
        }
        #endregion

        #region Actions
        protected override async UniTask OnStart()
        {
            await base.OnStart();
            
            await ExecuteBlocks(_onStart);
        }

        protected override async UniTask OnExit()
        {
            await base.OnExit();
            
            await ExecuteBlocks(_onExit);
        }
        
        /// <summary>
        /// base.OnComplete awaits OnExit, which dispatches to the override here, so the exit blocks
        /// run before the complete blocks.
        /// </summary>
        protected override async UniTask OnComplete(int index)
        {
            await base.OnComplete(index);
            
            await ExecuteBlocks(_onComplete);
        }

        protected override async UniTask OnForward(int index)
        {
            await base.OnForward(index);
            
            await ExecuteBlocks(_onForward);
        }

        protected override async UniTask OnForwardComplete(int transitionIndex)
        {
            await base.OnForwardComplete(transitionIndex);
            
            await ExecuteBlocks(_onForwardComplete);
        }

        /// <summary>
        /// As with completion, the base call runs OnExit, so exit blocks run before the back
        /// blocks.
        /// </summary>
        protected override async UniTask OnBack(int index)
        {
            await base.OnBack(index);
            
            await ExecuteBlocks(_onBack);
        }
        
        protected override async UniTask OnReset()
        {
            await base.OnReset();
            
            await ExecuteBlocks(_onReset);
        }
        #endregion
        
        #region Helpers
        /// <summary>
        /// If a block throws, the exception leaves through the await and the rest of the list does
        /// not run.
        /// </summary>
        private async UniTask ExecuteBlocks(IReadOnlyList<CodeBlock> blocks)
        {
            foreach (var block in blocks)
            {
                await block.ExecuteAsync();
            }
        }
        #endregion
    }
}
