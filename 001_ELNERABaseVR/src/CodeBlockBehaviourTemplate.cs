/*
 * Builds a module's generated content: subclasses create blocks, checkers and tooltips through
 * AddBlock, AddChecker and AddTooltip, which put each new object under a named child container and
 * record it in a serialized list. GenerateBlocks, GenerateCheckers and GenerateTooltips each first
 * destroy the objects recorded by the previous run and clear that list, then call the matching
 * abstract generator. GenerateBlocks then copies six block sequences into the sibling
 * CodeBlockTaskBehaviour, and GenerateCheckers hands the recorded checkers to it as the conditions
 * for the task's transitions. AddChecker reads Task.name, so the behaviour's Task must be set
 * before checkers are generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// An extendable base class for levels and modules that generates everything needed to build a module with tooltips
    /// and arbitrary procedures.
    /// </summary>
    [RequireComponent(typeof(CodeBlockTaskBehaviour))]
    public abstract class CodeBlockBehaviourTemplate : MonoBehaviour
    {
        /// <summary>
        /// Blocks made by AddBlock; kept serialized so the next GenerateBlocks can find and destroy
        /// them.
        /// </summary>
        [SerializeField, HideInInspector]
        private List<CodeBlock> _blocks = new List<CodeBlock>();

        /// <summary>
        /// Checkers made by AddChecker; GenerateCheckers passes a copy of this list as the
        /// transition conditions.
        /// </summary>
        [SerializeField, HideInInspector]
        private List<ConditionChecker> _checkers = new List<ConditionChecker>();

        /// <summary>
        /// Tooltips made by AddTooltip, destroyed at the start of the next GenerateTooltips.
        /// </summary>
        [SerializeField, HideInInspector]
        private List<TooltipManager> _tooltips = new List<TooltipManager>();

        /// <summary>
        /// Generates tooltips for all individual tasks.
        /// </summary>
        protected abstract void GenerateTaskTooltips();

        /// <summary>
        /// Generates all of the normal, non-task code blocks.
        /// </summary>
        protected abstract void GenerateCodeBlocks();

        /// <summary>
        /// Generates the completion checkers for each task.
        /// </summary>
        protected abstract void GenerateCompletionCheckers();
        
        /// <summary>
        /// The code block behaviour for the different sections of the procedure.
        /// </summary>
        protected abstract IEnumerable<CodeBlock> OnStartBlocks();
        /// <summary>
        /// Each sequence is turned into a list once per GenerateBlocks, after GenerateCodeBlocks
        /// has run, so it can return blocks created there.
        /// </summary>
        protected abstract IEnumerable<CodeBlock> OnExitBlocks();
        protected abstract IEnumerable<CodeBlock> OnCompleteBlocks();
        protected abstract IEnumerable<CodeBlock> OnBackBlocks();
        protected abstract IEnumerable<CodeBlock> OnForwardBlocks();
        protected abstract IEnumerable<CodeBlock> OnResetBlocks();
        
        /// <summary>
        /// The task behaviour on this object that holds the generated blocks.
        /// </summary>
        protected CodeBlockTaskBehaviour Behaviour => GetComponent<CodeBlockTaskBehaviour>();
        
        /// <summary>
        /// The procedure task for this module.
        /// </summary>
        protected ProcedureTask Task => Behaviour.Task;
        
        /// <summary>
        /// Each access looks the container up by name and creates it on first use, so renaming a
        /// container child makes a fresh one appear next time.
        /// </summary>
        private Transform Blocks => GetOrCreateChild("[Blocks]");
        private Transform Checkers => GetOrCreateChild("[Checkers]");
        private Transform Tooltips => GetOrCreateChild("[Tooltips]");

        protected void GenerateBlocks()
        {
            // Destroying the previous run's blocks first keeps repeated generation from piling up
            // duplicates; GenerateCodeBlocks must run before the On*Blocks calls below.
            Cleanup(_blocks);
            
            // Generate code blocks
            GenerateCodeBlocks();
            
            // Generate behaviour
            Behaviour.OnStartBlocks = OnStartBlocks().ToList();
            Behaviour.OnExitBlocks = OnExitBlocks().ToList();
            Behaviour.OnCompleteBlocks = OnCompleteBlocks().ToList();
            Behaviour.OnForwardBlocks = OnForwardBlocks().ToList();
            Behaviour.OnBackBlocks = OnBackBlocks().ToList();
            Behaviour.OnResetBlocks = OnResetBlocks().ToList();
        }

        protected void GenerateCheckers()
        {
            Cleanup(_checkers);
            
            GenerateCompletionCheckers();
            
            // Default transition
            var conditions = _checkers.ToList();
            // ToList takes a copy, so the conditions handed to the behaviour are not emptied when
            // a later Cleanup clears _checkers.
            Behaviour.ApplyConditions(conditions);
        }

        protected void GenerateTooltips()
        {
            Cleanup(_tooltips);
            // Task tooltips
            GenerateTaskTooltips();
        }
        
        /// <summary>
        /// targetName replaces the block's name only when it is non-empty; otherwise the name set
        /// during creation stays.
        /// </summary>
        protected T AddBlock<T>(string targetName = "") where T : CodeBlock
        {
            var block = CodeBlock.Create<T>();
            if (!string.IsNullOrEmpty(targetName))
            {
                block.name = targetName;
            }
            block.transform.parent = Blocks;
            _blocks.Add(block);
            return block;
        }

        protected TChecker AddChecker<TChecker>() where TChecker : ConditionChecker
        {
            var checker = ConditionChecker.Create<TChecker>();
            // Every checker is named after the task, so several checkers from one run share a
            // name.
            checker.name = this.Task.name + "_Checker";
            checker.transform.parent = Checkers;
            _checkers.Add(checker);
            return checker;
        }

        public T AddTooltip<T>() where T : TooltipManager
        {
            // Tooltips are named from their type with "Manager" removed, e.g. a type named
            // XTooltipManager gives an object named XTooltip.
            var tooltip = new GameObject("").AddComponent<T>();
            tooltip.name = typeof(T).Name.Replace("Manager", "");
            tooltip.transform.parent = Tooltips;
            _tooltips.Add(tooltip);
            return tooltip;
        }

        /// <summary>
        /// Takes the non-generic IList so all three typed lists share one routine; foreach casts
        /// each entry to MonoBehaviour.
        /// </summary>
        private void Cleanup(System.Collections.IList list)
        {
            foreach (MonoBehaviour behaviour in list)
            {
                TryDestroy(behaviour);
            }
            list.Clear();
        }

        private void TryDestroy(MonoBehaviour behaviour)
        {
            // Entries already destroyed compare equal to null under Unity's equality and are
            // skipped.
            if (behaviour != null)
            {
                // The whole GameObject is removed at once, since each generated item lives on its
                // own object, so the hierarchy matches the cleared list before regeneration.
                DestroyImmediate(behaviour.gameObject);
            }
        }
        
        private Transform GetOrCreateChild(string childName)
        {
            var child = transform.Find(childName);
            if (child == null)
            {
                child = new GameObject(childName).transform;
                child.parent = transform;
                child.Zero();
            }
            return child;
        }
    }
}
