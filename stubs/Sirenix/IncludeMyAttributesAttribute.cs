// Stand-in for Odin Inspector's Sirenix.OdinInspector: an editor-only marker; it does nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Class)]
    public partial class IncludeMyAttributesAttribute : Attribute
    {
    }
}
