/*
 * When run, sets an interactable object's IsInteractable to the serialized flag, letting a
 * procedure turn an interaction on or off.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/CodeBlock/Interaction/EnableInteractionBlock")]
    public class EnableInteractionBlock : SyncCodeBlock
    {
        [SerializeField] private InteractableObject _interaction;
        [SerializeField] private bool _enabled = true;
        
        public InteractableObject Interaction
        {
            get => _interaction;
            set => _interaction = value;
        }

        public bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        /// <summary>
        /// The interaction must be assigned before this block executes.
        /// </summary>
        protected override void Execute()
        {
            _interaction.IsInteractable = _enabled;
        }
    }
}
