using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace ELNERA.BaseUnity {
    /// <summary>
    /// Odin's IncludeMyAttributes lets attributes on this class be applied wherever it is used.
    /// </summary>
    [IncludeMyAttributes]
    public class TypeSelectorAttribute : PropertyAttribute {
        public Type BaseType { get; }
        public bool AllowAbstract { get; }

        public TypeSelectorAttribute(Type baseType, bool allowAbstract = false) {
            BaseType      = baseType;
            AllowAbstract = allowAbstract;
            
            // Makes Odin display issue at the end of the inspector
            order = 100;
        }
    }
}
