using UnityEngine;

namespace ELNERA.BaseUnity {
#if UNITY_EDITOR
    using UnityEditor;
    using UnityEditorInternal;
#endif

    public class TagSelectorAttribute : PropertyAttribute {
        public bool UseDefaultTagFieldDrawer;
    }
}
