using UnityEngine;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Base of the components that are saved with their object.
    /// </summary>
    public class XRComponent : MonoBehaviour, IXRComponent
    {
        /// <summary>
        /// Called before the component is removed in the editor, so it can undo what it changed.
        /// </summary>
        public virtual void OnRemoveComponent()
        {
        }

        /// <summary>
        /// For a component inside a prefab instance, gives the serialization id of the prefab node it
        /// was cloned from.
        /// </summary>
        public bool TryGetPrefabReferenceId(out string referenceId)
        {
            referenceId = null;
            var serObj = GetComponent<SerializationObject>();
            if (serObj == null || !serObj.IsInstance(out var data))
            {
                return false;
            }

            referenceId = data.Reference.Guid;
            return true;
        }
    }
}
