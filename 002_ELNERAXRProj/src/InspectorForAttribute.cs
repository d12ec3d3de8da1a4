/*
 * Attribute holding one Type, set by its constructor and publicly read-only afterward.
 */
using System;

namespace ELNERA.XRProj
{
    public class InspectorForAttribute : Attribute
    {
        public Type Type { get; private set; }

        public InspectorForAttribute(Type type)
        {
            Type = type;
        }
    }
}
