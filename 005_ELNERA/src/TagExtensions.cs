using UnityEngine;

namespace ELNERA
{
    public static class TagExtensions
    {
        /// <summary>True when the component's GameObject has the tag; an empty tag matches nothing.</summary>
        public static bool MatchTag(this Component component, string tag)
        {
            return !string.IsNullOrEmpty(tag) && component.gameObject.CompareTag(tag);
        }
    }
}
