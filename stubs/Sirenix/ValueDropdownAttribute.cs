// Stand-in for Odin Inspector's Sirenix.OdinInspector: an editor-only drop-down for a member; it does nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public partial class ValueDropdownAttribute : Attribute
    {
        public string ValuesGetter { get; }

        public ValueDropdownAttribute(string valuesGetter)
        {
            ValuesGetter = valuesGetter;
        }
    }
}
